/*
 * Talks to the portal through form POSTs. LogarAluno stores the login token that listCourses and
 * listClasses then send, so it has to finish first or they send an empty token. listCourses fills
 * three lists of MenuController with one entry per course at the same index, and listClasses
 * appends one Classes object per call to its classes list. Both reach MenuController through
 * GetComponent, so it must sit on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Logs the pupil in to the portal at ReadingFile.route and lists the courses and lessons for
/// MenuController, which sits on the same object.
/// </summary>
public class APIMenu : MonoBehaviour
{
    /// <summary>
    /// Matches a JSON object whose response field is an array of lessons.
    /// </summary>
    [System.Serializable]
    public class Classes
    {
        public List<GlobalClasses.ClassDetailedInfo> response;
    }

    [System.Serializable]
    public class Course
    {
        public int idcourses;
        public string name;
        public int idclasses;
    }

    [System.Serializable]
    public class LoginResponse
    {
        public string token;
    }

    /// <summary>
    /// Null until LogarAluno succeeds, and set back to null when it fails.
    /// </summary>
    private LoginResponse login;

    private UnityWebRequest Post(string api, WWWForm form)
    {
        // The route and the api path are joined with nothing between them; each path begins with a
        // slash, so route must end without one.
        UnityWebRequest request = UnityWebRequest.Post(ReadingFile.route + api, form);
        request.certificateHandler = new BypassCertificateHandler { host = request.uri.Host };
        return request;
    }

    public IEnumerator LogarAluno()
    {
        WWWForm form = new WWWForm();
        form.AddField("idmatricula", ReadingFile.idmatricula);
        form.AddField("senha", ReadingFile.senha);
        form.AddField("banco", ReadingFile.banco);

        using (UnityWebRequest request = Post("/api/users/loginaluno", form))
        {
            yield return request.SendWebRequest();

            // request.error is set for a failed connection and for an HTTP error status; in that
            // case the old token is dropped rather than kept.
            if (request.error == null)
            {
                login = JsonConvert.DeserializeObject<LoginResponse>(request.downloadHandler.text);
                Debug.Log("Aluno logado: " + ReadingFile.idmatricula);
            }
            else
            {
                login = null;
                Debug.LogError("Erro ao logar aluno: " + request.error);
            }
        }
    }

    /// <summary>
    /// listedCourses is set also after a failure, so the menu shows that there are no courses.
    /// </summary>
    public IEnumerator listCourses(string idmatricula, string banco)
    {
        MenuController menu = GetComponent<MenuController>();

        WWWForm form = new WWWForm();
        form.AddField("idmatricula", idmatricula);
        form.AddField("banco", banco);
        form.AddField("token", login != null ? login.token : "");

        using (UnityWebRequest request = Post("/api/courses/listaluno", form))
        {
            yield return request.SendWebRequest();

            if (request.error == null)
            {
                // Each course adds one item to each of three lists at the same index: {idcourses:
                // 5, name: "A", idclasses: 2} adds "5", "A" and 2. Nothing clears the lists, so a
                // second call appends the courses again.
                foreach (Course course in JsonConvert.DeserializeObject<List<Course>>(request.downloadHandler.text))
                {
                    menu.allowedCourses.Add(course.idcourses.ToString());
                    menu.coursesName.Add(course.name);
                    menu.allowedClasses.Add(course.idclasses);
                }
            }
            else
            {
                Debug.LogError("Erro ao listar cursos: " + request.error);
            }
        }

        menu.listedCourses = true;
    }

    public IEnumerator listClasses(string idCourse, string idClass)
    {
        WWWForm form = new WWWForm();
        form.AddField("idcourses", idCourse);
        form.AddField("idclasses", idClass);
        form.AddField("token", login != null ? login.token : "");

        using (UnityWebRequest request = Post("/api/classes/list", form))
        {
            yield return request.SendWebRequest();

            if (request.error == null)
            {
                // Each successful call appends one Classes; a failed call adds nothing, so classes
                // can hold fewer items than calls made.
                GetComponent<MenuController>().classes.Add(JsonConvert.DeserializeObject<Classes>(request.downloadHandler.text));
            }
            else
            {
                Debug.LogError("Erro ao listar aulas do curso " + idCourse + ": " + request.error);
            }
        }
    }

    /// <summary>
    /// Only logs how many lists of lessons have arrived.
    /// </summary>
    public void FinishedLoading()
    {
        Debug.Log("Aulas carregadas: " + GetComponent<MenuController>().classes.Count);
    }
}
