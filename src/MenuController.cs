/*
 * Drives the course menu by finding its UI objects, emptying the persistent data folder and
 * running a startup coroutine. That coroutine waits for ReadingFile to publish login data, has
 * APIMenu log in, list the courses and list each course's classes, then folds the results into one
 * ClassInfo per course. The startup waits for listedCourses and reads allowedCourses, coursesName,
 * allowedClasses and classes, none of which this class fills itself. Cards for the first course
 * are instantiated under alligner. ChangeCourse destroys them and builds another course's cards,
 * wrapping at both ends, and EnterClass stores the chosen class in PlayerPrefs and loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ReadingFile;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened menu.
    /// </summary>
    public static MenuController instance;
    /// <summary>
    /// Static, so one sprite loaded in Start is shared by every user of the class.
    /// </summary>
    public static UnityEngine.Sprite loadsprite;
    /// <summary>
    /// Palette handed out in rotation by GetColor.
    /// </summary>
    public List<ColorGroup> colorsGroup;
    /// <summary>
    /// Position of the next entry GetColor returns. It always wraps back to 0 after the last entry.
    /// </summary>
    public int indexColor;
    private Animator canvasAnime;
    public int nbrsClasses;
    public GameObject prefabClass;
    /// <summary>
    /// Cleared for 0.1 s of real time after Scroll toggles the animator, so presses inside that
    /// window are ignored.
    /// </summary>
    private bool canChange = true;
    private APIMenu apiMenu;
    /// <summary>
    /// One APIMenu.Classes per course, read by the same index as allowedCourses. It is set to null
    /// once classInfos is built.
    /// </summary>
    public List<APIMenu.Classes> classes = new List<APIMenu.Classes>();

    [SerializeField]
    public List<GlobalClasses.ClassInfo> classInfos = new List<GlobalClasses.ClassInfo>();
    /// <summary>
    /// allowedCourses, coursesName and allowedClasses are parallel lists: entry i of each describes
    /// the same course.
    /// </summary>
    public List<string> allowedCourses = new List<string>();
    public List<string> coursesName = new List<string>();
    public List<int> allowedClasses = new List<int>();
    /// <summary>
    /// Cards currently on screen. They are destroyed before another course is shown.
    /// </summary>
    private List<GameObject> classPrefabObjs = new List<GameObject>();
    public bool listedCourses = false;
    private bool cancelLoad = false;
    /// <summary>
    /// Handle of the PreencherCursos run started by changeCourse. PreencherCursos sets it back to
    /// null when it ends or bails out.
    /// </summary>
    private Coroutine routineLoading = null;
    /// <summary>
    /// True while a course switch is in progress, so overlapping switches are dropped.
    /// </summary>
    private bool changingCourse = false;
    /// <summary>
    /// Number of classes kept for each course after filtering, parallel to classInfos.
    /// </summary>
    private List<int> QuantidadeAulas = new List<int>();
    public Text nomeCurso;
    /// <summary>
    /// Index into classInfos of the course whose cards are shown.
    /// </summary>
    private int actualCourse;
    private GameObject scrollObj;
    /// <summary>
    /// Parent transform that receives the instantiated class cards.
    /// </summary>
    private Transform alligner;

    // Método para obter uma cor do grupo
    public ColorGroup GetColor()
    {
        // Round-robin: returns the entry at indexColor, then advances the index. With 3 groups,
        // successive calls give entries 0, 1, 2, 0. An index left out of range restarts at 0. An
        // empty or null list logs an error and returns null.
        if (colorsGroup == null || colorsGroup.Count == 0)
        {
            Debug.LogError("A lista colorsGroup não foi configurada no MenuController.");
            return null;
        }

        // Verificar se o índice de cor é válido
        if (indexColor < 0 || indexColor >= colorsGroup.Count)
        {
            indexColor = 0;  // Reiniciar se o índice estiver fora dos limites
        }

        ColorGroup getcolor = colorsGroup[indexColor];

        indexColor++;
        if (indexColor >= colorsGroup.Count)
        {
            indexColor = 0;  // Voltar ao início se o índice ultrapassar o final
        }

        return getcolor;
    }

    /// <summary>
    /// Serializable so Unity can store and edit the list of groups in the inspector.
    /// </summary>
    [System.Serializable]
    public class ColorGroup
    {
        public Color clara;    // Cor clara
        public Color escura;   // Cor escura
        public Color contrastColor;   // Cor contraste
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Each object is looked up by name; if one is missing, only an error is logged and the field
    /// stays null, and later code checks for those nulls.
    /// </summary>
    private void Start()
    {
        // Resources.Load returns null if no sprite named "Load" exists in a Resources folder.
        loadsprite = Resources.Load<Sprite>("Load");

        GameObject txtClass = GameObject.Find("txtClass");
        if (txtClass != null)
        {
            nomeCurso = txtClass.GetComponent<Text>();
        }
        else
        {
            Debug.LogError("GameObject 'txtClass' não encontrado.");
        }

        GameObject controlAnime = GameObject.Find("ControlAnime");
        if (controlAnime != null)
        {
            canvasAnime = controlAnime.GetComponent<Animator>();
        }
        else
        {
            Debug.LogError("GameObject 'ControlAnime' não encontrado.");
        }

        apiMenu = GetComponent<APIMenu>();
        if (apiMenu == null)
        {
            Debug.LogError("O componente APIMenu não foi encontrado em " + gameObject.name);
        }

        GameObject content = GameObject.Find("Content Aulas");
        if (content != null)
        {
            alligner = content.transform;
        }
        else
        {
            Debug.LogError("GameObject 'Content Aulas' não encontrado.");
        }

        // Both coroutines start in the same frame and interleave: files are deleted one per frame
        // while the startup waits for login data.
        StartCoroutine(CheckNDeleteFiles());

        StartCoroutine(secondStart());
    }

    /// <summary>
    /// Deletes every file directly inside persistentDataPath (subfolders are not touched), one per
    /// frame. C# forbids yield inside a try with a catch, so listing and deleting sit in their own
    /// try blocks and each yield is outside them. A failed listing ends the coroutine, while a
    /// failed delete is logged and skipped.
    /// </summary>
    private IEnumerator CheckNDeleteFiles()
    {
        string[] files;
        try
        {
            files = System.IO.Directory.GetFiles(Application.persistentDataPath);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Erro ao listar arquivos em persistentDataPath: " + e.Message);
            yield break;
        }

        foreach (var file in files)
        {
            try
            {
                System.IO.File.Delete(file);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Não foi possível apagar o arquivo '" + file + "': " + e.Message);
            }

            yield return new WaitForEndOfFrame();
        }
    }


    private IEnumerator secondStart()
    {
        // The arrows stay hidden until it is known that more than one course exists.
        GameObject objleft = GameObject.Find("Left");
        GameObject objRight = GameObject.Find("Right");
        if (objleft != null)
        {
            objleft.SetActive(false);
        }
        if (objRight != null)
        {
            objRight.SetActive(false);
        }

        yield return new WaitForEndOfFrame();

        // Aguardar até que os dados estejam prontos
        while (ReadingFile.instance == null || !ReadingFile.instance.canGo)
        {
            yield return new WaitForEndOfFrame();
        }

        if (apiMenu == null)
        {
            Debug.LogError("APIMenu está nulo. Não é possível carregar as aulas.");
            yield break;
        }

        // Chamadas das corrotinas na sequência correta
        yield return StartCoroutine(apiMenu.LogarAluno());
        yield return StartCoroutine(apiMenu.listCourses(ReadingFile.idmatricula, ReadingFile.banco));

        // Aguardar até que os cursos tenham sido carregados
        while (!listedCourses)
        {
            yield return new WaitForFixedUpdate();
        }

        // Loop para carregar as classes de cada curso
        for (int i = 0; i < allowedCourses.Count; i++)
        {
            // These two course ids always request class set "99". Any other course uses
            // allowedClasses at the same index, and a course with no such entry is skipped without
            // calling FinishedLoading.
            if (allowedCourses[i] == "41" || allowedCourses[i] == "42")
            {
                // Aulas que não estão no Zoe já estão no curso (ou seja, o curso torna a aula visível ao aluno)
                Debug.Log("ID Curso: " + allowedCourses[i]);
                yield return StartCoroutine(apiMenu.listClasses(allowedCourses[i], "99"));
            }
            else
            {
                // Aulas do Zoe são diferentes dependendo da aula do curso
                if (i >= 0 && i < allowedClasses.Count)
                {
                    yield return StartCoroutine(apiMenu.listClasses(allowedCourses[i], allowedClasses[i].ToString()));
                }
                else
                {
                    Debug.LogError("Não existe allowedClasses para o índice " + i);
                    continue;
                }
            }

            apiMenu.FinishedLoading();
        }

        // Processar as informações de cada curso
        classInfos.Clear();
        QuantidadeAulas.Clear();

        for (int courseIndex = 0; courseIndex < allowedCourses.Count; courseIndex++)
        {
            GlobalClasses.ClassInfo courseClass = new GlobalClasses.ClassInfo();
            courseClass.idCurso = allowedCourses[courseIndex];
            // A course without a matching name gets an empty string.
            courseClass.nomeCurso = (courseIndex < coursesName.Count) ? coursesName[courseIndex] : string.Empty;
            courseClass.infos = new List<GlobalClasses.ClassDetailedInfo>();

            int totalClasses = 0;
            if (classes != null && courseIndex < classes.Count && classes[courseIndex] != null && classes[courseIndex].response != null)
            {
                totalClasses = classes[courseIndex].response.Count;
            }

            for (int classIndex = 0; classIndex < totalClasses; classIndex++)
            {
                var response = classes[courseIndex].response[classIndex];
                // Only responses whose idcourses matches this course are kept. For course "7", a
                // response with idcourses 8 is dropped.
                if (courseClass.idCurso != response.idcourses.ToString())
                {
                    continue;
                }

                var info = new GlobalClasses.ClassDetailedInfo();
                info.description = response.description;
                info.disabled = response.disabled;
                info.idclasses = response.idclasses;
                info.idcourses = response.idcourses;
                info.name = response.name;
                info.ordem = response.ordem;
                info.viewed = response.viewed;
                info.sprites = response.sprites;
                info.demo = response.demo;
                courseClass.infos.Add(info);
            }

            classInfos.Add(courseClass);
            QuantidadeAulas.Add(courseClass.infos.Count);
            // One course is built per frame.
            yield return new WaitForEndOfFrame();
        }

        // Limpar a lista de classes para evitar referências incorretas
        classes = null;

        // Imprimir informações do curso para verificação
        if (classInfos.Count > 0)
        {
            Debug.Log(classInfos[classInfos.Count - 1].idCurso);
        }

        yield return new WaitForEndOfFrame();

        // With no courses, a message replaces the title and any cards are destroyed.
        if (allowedCourses.Count == 0)
        {
            if (nomeCurso != null)
            {
                nomeCurso.text = "No courses available!";
            }

            foreach (GameObject obj in classPrefabObjs)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }

            classPrefabObjs.Clear();
        }
        else
        {
            if (classInfos.Count == 0 || QuantidadeAulas.Count == 0)
            {
                Debug.LogError("Nenhuma informação de curso foi carregada.");
                yield break;
            }

            // Started without waiting and without storing the handle in routineLoading.
            StartCoroutine(PreencherCursos(0));

            if (nomeCurso != null)
            {
                nomeCurso.text = classInfos[0].nomeCurso;
            }

            actualCourse = 0;
            // Names were copied into classInfos, so from here on the title is read only from
            // there.
            coursesName = null;
            scrollObj = GameObject.Find("Scroll");
        }

        yield return new WaitForEndOfFrame();

        // Mostrar as setas de navegação se houver mais de um curso
        if (allowedCourses.Count > 1)
        {
            if (objleft != null)
            {
                objleft.SetActive(true);
            }
            if (objRight != null)
            {
                objRight.SetActive(true);
            }
        }

        yield return new WaitForEndOfFrame();

        if (canvasAnime != null)
        {
            canvasAnime.SetBool("start", true);
        }

        if (classInfos.Count > 0 && classInfos[0].infos != null)
        {
            Debug.Log(classInfos[0].infos.Count);
        }
    }

    /// <summary>
    /// Uses real time, so the cooldown also passes when Time.timeScale is 0.
    /// </summary>
    private IEnumerator waitToClickAgain()
    {
        canChange = false;
        yield return new WaitForSecondsRealtime(0.1f);
        canChange = true;
    }

    /// <summary>
    /// Stores the class name, description and id under the PlayerPrefs keys NomeAula, Desc and
    /// idClass, then loads build index 1 asynchronously.
    /// </summary>
    public void EnterClass(GlobalClasses.ClassDetailedInfo ClassTogo)
    {
        if (ClassTogo == null)
        {
            Debug.LogError("ClassTogo está nulo.");
            return;
        }

        PlayerPrefs.SetString("NomeAula", ClassTogo.name);
        PlayerPrefs.SetString("Desc", ClassTogo.description);
        PlayerPrefs.SetInt("idClass", ClassTogo.idclasses);

        SceneManager.LoadSceneAsync(1);
    }

    /// <summary>
    /// Deletes every file in persistentDataPath, logging each failure, then waits a frame, stores
    /// idClass in PlayerPrefs and loads scene 1.
    /// </summary>
    private IEnumerator ExcludeExistingVideos(int idClass)
    {
        string path = Application.persistentDataPath + "/";
        System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(path);
        if (directory.Exists)
        {
            System.IO.FileInfo[] files = directory.GetFiles("*.*");
            foreach (System.IO.FileInfo file in files)
            {
                try
                {
                    System.IO.File.Delete(file.FullName);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Não foi possível apagar '" + file.FullName + "': " + e.Message);
                }
            }
        }

        yield return new WaitForEndOfFrame();

        PlayerPrefs.SetInt("idClass", idClass);
        SceneManager.LoadSceneAsync(1);
    }

    /// <summary>
    /// Flips the animator's downScroll bool on each accepted press and then starts the cooldown.
    /// </summary>
    public void Scroll()
    {
        if (!canChange || canvasAnime == null)
        {
            return;
        }

        bool state = canvasAnime.GetBool("downScroll");
        canvasAnime.SetBool("downScroll", !state);
        StartCoroutine(waitToClickAgain());
    }

    /// <summary>
    /// Wraps the coroutine so a caller that cannot start coroutines, such as a UI event, can
    /// trigger a course switch.
    /// </summary>
    public void ChangeCourse(int add)
    {
        StartCoroutine(changeCourse(add));
    }

    private IEnumerator changeCourse(int add)
    {
        // Calls that arrive while a switch is running are dropped, not queued.
        if (changingCourse)
        {
            yield break;
        }

        if (classInfos == null || classInfos.Count == 0)
        {
            yield break;
        }

        changingCourse = true;

        // Targets outside the range snap to the opposite end. With 3 courses, 2 + 1 gives 3 and
        // becomes 0, and 0 - 1 becomes 2. A larger step, for example 0 + 5, also becomes 0 rather
        // than wrapping modulo the count.
        int newcourse = actualCourse + add;
        if (newcourse <= classInfos.Count - 1 && newcourse >= 0)
        {
            if (nomeCurso != null)
            {
                nomeCurso.text = classInfos[newcourse].nomeCurso;
            }
        }
        else
        {
            if (newcourse < 0)
            {
                newcourse = classInfos.Count - 1;
            }
            else
            {
                newcourse = 0;
            }

            if (nomeCurso != null)
            {
                nomeCurso.text = classInfos[newcourse].nomeCurso;
            }
        }

        // Aguarda um frame para suavizar a troca
        yield return new WaitForEndOfFrame();

        // Destruir objetos do curso anterior
        foreach (GameObject obj in classPrefabObjs)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        classPrefabObjs.Clear();

        // Parar carregamento anterior, se existir
        if (routineLoading != null)
        {
            // Stops a fill still running, so its cards are not added after the list was cleared.
            StopCoroutine(routineLoading);
            routineLoading = null;
        }

        routineLoading = StartCoroutine(PreencherCursos(newcourse));
        // Yielding on the stored Coroutine waits for the fill to end; actualCourse changes only
        // afterwards.
        yield return routineLoading;
        yield return new WaitForEndOfFrame();

        actualCourse = newcourse;
        changingCourse = false;
    }

    public IEnumerator PreencherCursos(int courseIndex)
    {
        // Checando se o índice de curso e as referências são válidas
        if (classInfos == null || QuantidadeAulas == null || courseIndex < 0 || courseIndex >= classInfos.Count || courseIndex >= QuantidadeAulas.Count)
        {
            Debug.LogError("Índice de curso inválido: " + courseIndex);
            routineLoading = null;
            yield break;
        }

        if (prefabClass == null)
        {
            Debug.LogError("prefabClass não foi configurado.");
            routineLoading = null;
            yield break;
        }

        if (alligner == null)
        {
            Debug.LogError("alligner está nulo.");
            routineLoading = null;
            yield break;
        }

        // Garantir quantidade mínima de prefabs
        int quantity = (QuantidadeAulas[courseIndex] > 20) ? QuantidadeAulas[courseIndex] : 20;

        // Cria e configura cada prefab de aula
        for (int i = 0; i < quantity; i++)
        {
            GameObject createdObject = Instantiate(prefabClass, alligner);
            classPrefabObjs.Add(createdObject);

            ClassControl classControl = createdObject.GetComponent<ClassControl>();
            if (classControl != null)
            {
                // Each card receives the whole course info plus its position i. Cards past the
                // class count get an index with no matching entry in infos.
                classControl.SetInformation(classInfos[courseIndex], i);
            }
            else
            {
                Debug.LogError("O prefab de aula não possui ClassControl.", createdObject);
            }
        }

        routineLoading = null;
        yield return new WaitForEndOfFrame();
    }


    public void ExitApplication()
    {
        Debug.Log("Sair");
        // Application.Quit has no effect when running in the Editor.
        Application.Quit();
    }
}
