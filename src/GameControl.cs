/*
 * Runs one minigame on top of the current scene. StartGame stores the scene's camera and canvas,
 * then a coroutine chain runs in order: download extra assets, load the "Info" prefab, show the
 * tutorial, load and spawn the "Game" prefab, hide the original UI, and start music. Any failure
 * clears inGame and stops the chain. The minigame reports back through FinishGame. FixedUpdate
 * polls the result flags and runs the win or loss teardown once. That teardown restores the camera
 * and canvas, reports noteGame to GeneralScript and updates the GamePage named "2".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last GameControl to wake is the one reachable here.
    /// </summary>
    public static GameControl instance;

    private GameObject originalCamera;
    private GameObject originalCanvas;

    /// <summary>
    /// finishedGame and failedGame are written by FinishGame and read each FixedUpdate. ended stops
    /// the result from being handled twice.
    /// </summary>
    public bool finishedGame = false;
    public bool failedGame = false;
    public int noteGame = 1;
    public bool inGame = false;
    public bool ended = false;

    //esses são usados para manipular os jogos
    public GameObject gameCreate;
    /// <summary>
    /// Captured in StartGame but not read anywhere in this class.
    /// </summary>
    Camera originalMainCamera;

    private void Awake()
    {
        ended = false;

        instance = this;
    }

    /// <summary>
    /// Toggling alpha, interactable and blocksRaycasts together hides the menu canvas fully while
    /// leaving it active. This lets CreateWaitScene still parent to it. Both methods need StartGame
    /// to have found "Canvas" first.
    /// </summary>
    public void SetOriginalCanvasActive() { originalCanvas.GetComponent<CanvasGroup>().interactable = true; originalCanvas.GetComponent<CanvasGroup>().alpha = 1; originalCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true; }
    public void SetOriginalCanvasInactive() { originalCanvas.GetComponent<CanvasGroup>().interactable = false; originalCanvas.GetComponent<CanvasGroup>().alpha = 0; originalCanvas.GetComponent<CanvasGroup>().blocksRaycasts = false; }

    /// <summary>
    /// The scene objects must be found before the coroutine starts, because later steps parent to
    /// the canvas and disable the camera.
    /// </summary>
    public void StartGame(string tagGame)
    {
        inGame = true;
        originalMainCamera = Camera.main;
        originalCamera = GameObject.Find("Main Camera");
        originalCanvas = GameObject.Find("Canvas");

        Debug.Log("Iniciando jogo " + "Games/" + tagGame + "/Info");
        StartCoroutine(PrepareAndLoadGame(tagGame));
    }

    private IEnumerator PrepareAndLoadGame(string tagGame)
    {
        bool additionalContentReady = false;
        string additionalContentError = null;

        yield return JogosAddressableDownloader.DownloadGameIfExists(
            tagGame,
            progress => Debug.Log("Download Assets/Jogos: " + Mathf.RoundToInt(progress * 100f) + "%"),
            status => Debug.Log(status),
            () => additionalContentReady = true,
            error => additionalContentError = error);

        // Success is known only from the completion callback. If it never ran, the error text is
        // logged, or a default message when the error callback also never ran.
        if (!additionalContentReady)
        {
            Debug.LogError(additionalContentError ?? "Não foi possível preparar Assets/Jogos para: " + tagGame);
            inGame = false;
            yield break;
        }

        yield return StartCoroutine(LoadGameInfo(tagGame));
    }

    private IEnumerator LoadGameInfo(string tagGame)
    {
        string infoAddress = "Games/" + tagGame + "/Info";
        GameObject infoPrefab = null;
        string errorMessage = null;

        yield return AddressableGameDownloader.LoadAsset<GameObject>(
            infoAddress,
            result => infoPrefab = result,
            progress => Debug.Log("Download do jogo: " + Mathf.RoundToInt(progress * 100f) + "%"),
            status => Debug.Log(status + " " + infoAddress),
            error => errorMessage = error);

        // A null result covers both a failed load and a load that reported no asset.
        if (infoPrefab == null)
        {
            Debug.LogError(errorMessage ?? "Não foi possível carregar " + infoAddress);
            inGame = false;
            yield break;
        }

        GameInfo gameInfo = infoPrefab.GetComponent<GameInfo>();
        if (gameInfo == null)
        {
            Debug.LogError("O prefab não possui GameInfo: " + infoAddress);
            inGame = false;
            yield break;
        }

        yield return StartCoroutine(StartTutorial(gameInfo, tagGame));
    }

    public void StartedGame()
    {
        ended = false;
        finishedGame = false;
        failedGame = false;
    }

    public void FinishGame(bool failed = false)
    {
        finishedGame = true;
        failedGame = failed;
    }

    /// <summary>
    /// The tutorial stays up for at least four real-time seconds. After that, it waits for the left
    /// mouse button to be down on a frame and then closes.
    /// </summary>
    IEnumerator StartTutorial(GameInfo gameInfo, string idgames)
    {

        if (gameInfo.tutorial != null)
        {
            GameObject tutorial = Instantiate(gameInfo.tutorial);

            yield return new WaitForSecondsRealtime(4f);

            while (!Input.GetMouseButton(0))
            {
                yield return new WaitForEndOfFrame();
            }

            Destroy(tutorial);
        }
        // The dark overlay covers the menu while the game prefab downloads. Every exit below
        // removes it by name.
        CreateWaitScene();

        yield return new WaitForSecondsRealtime(0.25f);

        string gameAddress = "Games/" + idgames + "/Game";
        GameObject gamePrefab = null;
        string gameError = null;

        yield return AddressableGameDownloader.LoadAsset<GameObject>(
            gameAddress,
            result => gamePrefab = result,
            progress => Debug.Log("Download do jogo: " + Mathf.RoundToInt(progress * 100f) + "%"),
            status => Debug.Log(status + " " + gameAddress),
            error => gameError = error);

        if (gamePrefab == null)
        {
            Debug.LogError(gameError ?? "Não foi possível carregar " + gameAddress);
            DestroyWaitScene();
            inGame = false;
            yield break;
        }

        // Renamed to "Game" so other code can find the running game object by that name.
        gameCreate = Instantiate(gamePrefab);
        gameCreate.name = "Game";

        DestroyWaitScene();

        SetOriginalCanvasInactive();
        originalCamera.SetActive(false);

        // The enum name becomes the file name under Resources/GamesSong. Only the value "nenhuma"
        // skips music.
        string musicToPlay = gameInfo.music.ToString();
        if (musicToPlay != "nenhuma")
        {
            AudioClip clipToPlay = Resources.Load<AudioClip>("GamesSong/" + musicToPlay);
            StartCoroutine(StartMusic(clipToPlay));
        }
    }

    /// <summary>
    /// Clones an empty object under the canvas, adds a 75%-opaque black Image and scales it up 20
    /// times to cover the screen. The name "GameLoad" is what DestroyWaitScene searches for.
    /// </summary>
    void CreateWaitScene()
    {
        GameObject template = new GameObject();
        GameObject image = Instantiate(template, originalCanvas.transform);
        Destroy(template);
        Image i = image.AddComponent<Image>();
        i.color = new Color(0, 0, 0, 0.75f);
        image.transform.localScale = new Vector3(20, 20, 20);
        image.name = "GameLoad";
    }

    void DestroyWaitScene()
    {
        Destroy(GameObject.Find("GameLoad"));
    }

    /// <summary>
    /// Fades in at 0.1 volume per second up to 0.1. At 60 fps that is about 0.0017 per frame, so
    /// roughly one second.
    /// </summary>
    IEnumerator StartMusic(AudioClip clip)
    {
        musicPlayer = gameObject.AddComponent<AudioSource>();
        musicPlayer.loop = true;
        musicPlayer.clip = clip;
        musicPlayer.volume = 0f;
        musicPlayer.Play();

        while (musicPlayer.volume < 0.1f)
        {
            musicPlayer.volume += Time.deltaTime * 0.1f;

            yield return new WaitForEndOfFrame();
        }
        // Clamps the small overshoot left by the last frame's step.
        musicPlayer.volume = 0.1f;
    }

    AudioSource musicPlayer;
    /// <summary>
    /// Fades out at 0.25 per second. From 0.1 that takes about 0.4 seconds, and then the
    /// AudioSource component is removed.
    /// </summary>
    IEnumerator StopMusic()
    {
        if (musicPlayer != null)
        {
            while (musicPlayer.volume > 0f)
            {
                musicPlayer.volume -= Time.deltaTime * 0.25f;

                yield return new WaitForEndOfFrame();
            }
            Destroy(musicPlayer);
        }
    }

    /// <summary>
    /// The win branch needs finishedGame without failedGame. The loss branch fires on failedGame
    /// alone, even if FinishGame was never called. Setting ended runs the teardown once, until
    /// StartedGame clears it.
    /// </summary>
    void FixedUpdate()
    {
        if (!ended)
        {
            if (finishedGame && !failedGame)
            {
                StartCoroutine(endWin());
                ended = true;
                StartCoroutine(WaitAndEndGame(true));
            }

            if (failedGame)
            {
                StartCoroutine(endLost());
                ended = true;
                StartCoroutine(WaitAndEndGame(false));
            }
        }

    }

    /// <summary>
    /// Waits a frame so the canvas restored by endWin or endLost is active before the page object
    /// "2" is looked up.
    /// </summary>
    IEnumerator WaitAndEndGame(bool state)
    {
        yield return new WaitForEndOfFrame();
        GameObject.Find("2").GetComponent<GamePage>().EndGame(state);
    }

    /// <summary>
    /// Both endings report noteGame the same way and differ only in the flag passed to
    /// LiberarAvanco.
    /// </summary>
    IEnumerator endWin()
    {
        Destroy(gameCreate);
        originalCamera.SetActive(true);
        SetOriginalCanvasActive();

        GeneralScript general = GeneralScript.instance;

        general.CompleteGame(noteGame);
        general.LiberarAvanco(true);

        inGame = false;

        StartCoroutine(StopMusic());

        yield break;
    }

    IEnumerator endLost()
    {
        Destroy(gameCreate);
        SetOriginalCanvasActive(); originalCamera.SetActive(true);

        GeneralScript general = GeneralScript.instance;
        general.CompleteGame(noteGame);
        general.LiberarAvanco(false);

        inGame = false;

        StartCoroutine(StopMusic());
        yield break;
    }
}
