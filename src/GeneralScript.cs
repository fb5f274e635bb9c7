/*
 * Holds the lesson scene's shared state behind the static instance set in Awake: the face sprites
 * downloaded in Start, the questions, the game's note and whether the pupil may advance.
 * hasdownloadedIitens turns true only after a successful download. The last three methods hand the
 * end of the exercise to the object named Ending, reload scene 1 to retry, or load scene 0, the
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Controls the lesson scene: the pupil's face items, the questions, the game's note and the
/// lesson's ending.
/// </summary>
public class GeneralScript : MonoBehaviour
{
    public static GeneralScript instance;

    [System.Serializable]
    public class FaceObjects
    {
        public Sprite eyes;
        public Sprite cheek;
    }

    [System.Serializable]
    public class FaceItens
    {
        public string eyes;
        public string cheek;
    }

    public FaceObjects faceObjects = new FaceObjects();
    public bool hasdownloadedIitens = false;
    public List<TypesClass.Questions> questions = new List<TypesClass.Questions>();
    public bool canRetry = true;
    public int note;
    public bool canAdvance = false;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(DownloadItens());
    }

    /// <summary>
    /// Gets the pupil's chosen face items from the portal and loads their sprites from
    /// Resources/Itens.
    /// </summary>
    IEnumerator DownloadItens()
    {
        WWWForm form = new WWWForm();
        form.AddField("idmatricula", ReadingFile.idmatricula);
        form.AddField("senha", ReadingFile.senha);
        form.AddField("banco", ReadingFile.banco);

        using (UnityWebRequest request = UnityWebRequest.Post(ReadingFile.route + "/api/users/itensaluno", form))
        {
            request.certificateHandler = new BypassCertificateHandler { host = request.uri.Host };
            yield return request.SendWebRequest();

            // On an error the coroutine ends before the flag is set, so hasdownloadedIitens stays
            // false.
            if (request.error != null)
            {
                Debug.LogError("Erro ao baixar os itens do aluno: " + request.error);
                yield break;
            }

            FaceItens itens = JsonConvert.DeserializeObject<FaceItens>(request.downloadHandler.text);
            // The portal sends names of files under Resources/Itens; a name with no sprite there
            // leaves that sprite null.
            faceObjects.eyes = Resources.Load<Sprite>("Itens/" + itens.eyes);
            faceObjects.cheek = Resources.Load<Sprite>("Itens/" + itens.cheek);
        }

        hasdownloadedIitens = true;
    }

    public void CompleteGame(int noteGame)
    {
        note = noteGame;
    }

    public void LiberarAvanco(bool liberar)
    {
        canAdvance = liberar;
    }

    public void FinishExercise()
    {
        // Needs an active object named Ending that carries EndingClassControl.
        GameObject.Find("Ending").GetComponent<EndingClassControl>().End();
    }

    public void ResetExercise()
    {
        // Loading is asynchronous, so the scene is replaced on a later frame and this object goes
        // with it.
        SceneManager.LoadSceneAsync(1);
    }

    public void EndClass()
    {
        SceneManager.LoadSceneAsync(0);
    }
}
