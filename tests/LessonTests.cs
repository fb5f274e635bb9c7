/*
 * Plays through the lesson scene. Host.Lesson loads the menu and then the lesson, waiting until
 * the pupil's items are downloaded, and the tests then act on the page object named 2, the game
 * control, the end screen and the ending. PlayUntilTheGameIsUp is the shared path into a running
 * game, and the won and lost cases finish from there. Statics such as QuestionsController's
 * counters and ReadingFile.senha outlive a scene, so they are set before loading and restored or
 * checked afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LessonTests
{
    /// <summary>
    /// The game page is found by its object name 2.
    /// </summary>
    static GamePage Page => GameObject.Find("2").GetComponent<GamePage>();
    static Text[] PageTexts => Page.GetComponentsInChildren<Text>();
    static CanvasGroup Canvas => GameObject.Find("Canvas").GetComponent<CanvasGroup>();

    /// <summary>Starts the page's game and touches the screen once the tutorial is up.</summary>
    static GameControl PlayUntilTheGameIsUp()
    {
        Host.Lesson();
        Page.StartGame();
        Assert.True(Engine.RunUntil(() => GameObject.Find("Tutorial(Clone)") != null, 100));
        // After 300 more frames gameCreate must still be null. This shows the game is created only
        // by the touch that follows.
        Engine.RunFrames(300);
        Assert.Null(GameControl.instance.gameCreate);
        Engine.HoldMouse(true);
        Assert.True(Engine.RunUntil(() => GameControl.instance.gameCreate != null, 100));
        Engine.HoldMouse(false);
        return GameControl.instance;
    }

    [Fact]
    public void WonGameReleasesTheAdvanceAndCongratulates()
    {
        GameControl control = PlayUntilTheGameIsUp();
        Assert.Null(GameObject.Find("Tutorial(Clone)"));
        // While a game runs, the lesson canvas is fully transparent, not interactable, and the
        // main camera is gone.
        Assert.Equal(0, Canvas.alpha);
        Assert.False(Canvas.interactable);
        Assert.Null(GameObject.Find("Main Camera"));
        Engine.RunFrames(60);
        AudioSource music = control.GetComponent<AudioSource>();
        Assert.Equal("jazzy", music.clip.name);
        // The music shows up only after the 60 extra frames, as the jazzy clip at volume 0.1.
        Assert.Equal(0.1f, music.volume);

        control.FinishGame();
        Engine.RunFrames(30);

        // Thirty frames after FinishGame with no argument, the game is removed and the canvas and
        // camera are back. The note becomes 1 and the advance opens.
        Assert.Null(GameObject.Find("Game"));
        Assert.Equal(1, Canvas.alpha);
        Assert.NotNull(GameObject.Find("Main Camera"));
        Assert.False(control.inGame);
        Assert.Equal(1, GeneralScript.instance.note);
        Assert.True(GeneralScript.instance.canAdvance);
        Assert.Equal(new[] { "Congratulations!", "You completed the game Cores " }, NameAndDescription());
        Assert.True(Page.transform.Find("WinParticles").GetComponent<ParticleSystem>().isPlaying);
        // The AudioSource added for the game music is removed again when the game finishes.
        Assert.Null(control.GetComponent<AudioSource>());
    }

    [Fact]
    public void LostGameKeepsTheAdvanceClosed()
    {
        GameControl control = PlayUntilTheGameIsUp();

        // Passing true finishes the game as lost. The page then shows the consolation texts and
        // canAdvance stays false.
        control.FinishGame(true);
        Engine.RunFrames(5);

        Assert.Equal(new[] { "Too bad", "Better luck next time" }, NameAndDescription());
        Assert.False(GeneralScript.instance.canAdvance);
        Assert.False(control.inGame);
    }

    /// <summary>
    /// The page's first two Text children are its name and its description.
    /// </summary>
    static string[] NameAndDescription() => PageTexts.Take(2).Select(t => t.text).ToArray();

    [Fact]
    public void MissingContentLogsItsErrorAndLeavesTheGame()
    {
        Host.Lesson();
        GameObject withoutInfo = Engine.MakePrefab(new GameObject("Info"));
        GameObject onlyInfo = Engine.MakePrefab(new GameObject("Info"));
        onlyInfo.AddComponent<GameInfo>().music = GameInfo.Music.nenhuma;
        Engine.AddAddressable("Games/SemInfo/Info", withoutInfo, 0);
        Engine.AddAddressable("Games/SemJogo/Info", onlyInfo, 0);

        // Each tag fails at a different step. Nada has no Info entry. SemInfo's Info prefab has no
        // GameInfo component. SemJogo has a valid Info but no Game entry. The tag is placed
        // between Games/ and /Info or /Game.
        foreach (var (tag, error) in new[] {
            ("Nada", "Não foi possível localizar o Addressable: Games/Nada/Info"),
            ("SemInfo", "O prefab não possui GameInfo: Games/SemInfo/Info"),
            ("SemJogo", "Não foi possível localizar o Addressable: Games/SemJogo/Game") })
        {
            Page.tagGame = tag;
            Page.StartGame();
            Engine.RunFrames(30);
            // Logs pile up over the loop, but the three messages differ, so each check still
            // matches only its own case.
            Assert.True(Host.Logged(error), error);
            Assert.False(GameControl.instance.inGame);
            // After each failure, no GameLoad object may be left behind and the control must not
            // be in a game.
            Assert.Null(GameObject.Find("GameLoad"));
        }
    }

    [Fact]
    public void PageShowsTheLoadedGameInfoOrItsOwnName()
    {
        Host.Lesson();
        var colors = new MenuController.ColorGroup { clara = new Color(0.2f, 0.4f, 0.6f, 1) };

        Page.fakeStart(colors);
        // Without a GameInfo, the page shows its own name and an empty description.
        Assert.Equal(new[] { "Cores <<v1>>", "" }, NameAndDescription());

        GameInfo info = Engine.MakePrefab(new GameObject("Info")).AddComponent<GameInfo>();
        info.gameName = "Formas";
        info.gameDesc = "Ache as formas";
        Page.SetGameInfo(info);
        Page.fakeStart(colors);
        Assert.Equal(new[] { "Formas", "Ache as formas" }, NameAndDescription());
        // The circle takes the green channel of the clara color. The particle start color is
        // expected to have alpha 0.15 instead of the color's own 1.
        Assert.Equal(0.4f, Page.circle.color.g);
        Assert.Equal(0.15f, Page.particles.main.startColor.a);

        Animator anime = Page.GetComponent<Animator>();
        // After 200 draws, SortNbr is expected to have reached both ends of 0 to 9.
        var numbers = Enumerable.Range(0, 200).Select(_ => { Page.generateRandomNumber(); return anime.GetInteger("SortNbr"); }).ToList();
        Assert.Equal(0, numbers.Min());
        Assert.Equal(9, numbers.Max());
    }

    [Fact]
    public void EndScreenShowsTheScoreThenTheQuestionsThenTheEnding()
    {
        // The counters are static, so they are set before the lesson loads and the score text
        // shows 1/2.
        QuestionsController.QAcertos = 1;
        QuestionsController.QTotal = 2;
        Host.Lesson();
        endController end = GameObject.Find("EndScreen").GetComponent<endController>();
        Transform list = end.transform.Find("Scroll Questoes").Find("Viewport").Find("Content");
        GeneralScript.instance.questions.Add(new TypesClass.Questions { enunciado = "What color <img>sky.png</img>is the sky today?", op1 = "Red", op2 = "Blue", rightQuestion = 2, answeredRight = true });
        GeneralScript.instance.questions.Add(new TypesClass.Questions { enunciado = "Count", op3 = "Three", rightQuestion = 3, answeredRight = false });
        Assert.Equal("You got 1/2", GameObject.Find("txtAcertos").GetComponent<Text>().text);

        // Called before the end screen has run 80 frames, avancar adds nothing to the list yet.
        end.avancar();
        Assert.Equal(0, list.childCount);

        Engine.RunFrames(80);
        end.avancar();
        // The img tag and its contents are removed, and the text is cut to its first 24 characters
        // with three dots added: What color is the sky to... Each line ends with the option that
        // rightQuestion names, so 2 gives op2 Blue and 3 gives op3 Three.
        Assert.Equal(new[] { "What color is the sky to... - Blue", "Count - Three" }, Enumerable.Range(0, 2).Select(i => list.GetChild(i).GetComponent<Text>().text));
        Image wrong = list.GetChild(1).gameObject.GetComponentInChildren<Image>();
        // Only the wrongly answered question gets the wrongOpt sprite in colorWrong. The right one
        // has no sprite.
        Assert.Same(end.wrongOpt, wrong.sprite);
        Assert.Equal(end.colorWrong, wrong.color);
        Assert.Null(list.GetChild(0).gameObject.GetComponentInChildren<Image>().sprite);
        Assert.False(end.transform.Find("ReiniciarBtn").GetComponent<Button>().interactable);

        // The third avancar resets both static counters to zero and starts the ending animation.
        end.avancar();
        Assert.Equal((0, 0), (QuestionsController.QAcertos, QuestionsController.QTotal));
        Assert.True(GameObject.Find("Ending").GetComponent<Animator>().GetBool("end"));
    }

    [Fact]
    public void ResetStartsTheLessonOverOnlyWhenRetryIsAllowed()
    {
        Host.Lesson();
        GeneralScript first = GeneralScript.instance;
        endController end = GameObject.Find("EndScreen").GetComponent<endController>();
        Engine.RunFrames(80);

        first.canRetry = false;
        // With canRetry false, resetar does nothing, so the same GeneralScript instance survives.
        end.resetar();
        Engine.RunFrames(2);
        Assert.Same(first, GeneralScript.instance);

        first.canRetry = true;
        // With canRetry true, the lesson restarts. A new GeneralScript replaces the old one and
        // the page is rebuilt.
        end.resetar();
        Engine.RunFrames(2);
        Assert.NotSame(first, GeneralScript.instance);
        Assert.NotNull(GameObject.Find("2"));
    }

    [Fact]
    public void EndingPlaysItsSoundThenGoesBackToTheMenu()
    {
        Host.Lesson();
        GameObject ending = GameObject.Find("Ending");
        AudioSource sound = ending.transform.Find("Image").GetComponent<AudioSource>();

        GeneralScript.instance.FinishExercise();
        Assert.True(ending.GetComponent<Animator>().GetBool("end"));
        Engine.RunFrames(12);
        // The ending sound must not start within 12 frames but must be playing on the 13th.
        Assert.False(sound.isPlaying);
        Engine.RunFrames(1);
        Assert.True(sound.isPlaying);

        // At 508 frames after FinishExercise, the menu is still absent. It has appeared 5 frames
        // later.
        Engine.RunFrames(495);
        Assert.Null(GameObject.Find("MenuController"));
        Engine.RunFrames(5);
        Assert.NotNull(GameObject.Find("MenuController"));
    }

    [Fact]
    public void SetParticlesInstantiatesTheThreeEndingPrefabs()
    {
        Host.Lesson();

        GameObject.Find("Ending").GetComponent<EndingClassControl>().SetParticles();

        Assert.All(new[] { "ParticleWin(Clone)", "ParticleWin 2(Clone)", "ParticelStars(Clone)" }, n => Assert.NotNull(GameObject.Find(n)));
    }

    [Fact]
    public void FaceTakesThePupilsItemsOnceDownloadedAndStaysWhenTheDownloadFails()
    {
        Host.Lesson();
        Engine.RunFrames(2);
        Transform leftEye = GameObject.Find("Ending").transform.Find("Rosto").Find("Left_Eye");
        Image Face(Transform t) => t.GetComponent<Image>();

        // Once the items are downloaded, both eyes share one sprite and both cheeks share another,
        // loaded from the Itens resources.
        Assert.Same(Resources.Load<Sprite>("Itens/olhos_azuis"), Face(leftEye).sprite);
        Assert.Same(Resources.Load<Sprite>("Itens/olhos_azuis"), Face(leftEye.Find("Right_Eye")).sprite);
        Assert.Same(Resources.Load<Sprite>("Itens/bochecha_rosa"), Face(leftEye.Find("Bochecha")).sprite);
        Assert.Same(Resources.Load<Sprite>("Itens/bochecha_rosa"), Face(leftEye.Find("Right_Eye").Find("Bochecha_Right")).sprite);

        // The password is static, so it is put back in finally even if an assertion fails.
        string password = ReadingFile.senha;
        ReadingFile.senha = "errada";
        try
        {
            Engine.LoadScene(1);
            Assert.True(Engine.RunUntil(() => Host.Logged("Erro ao baixar os itens do aluno")));
            Engine.RunFrames(5);
            leftEye = GameObject.Find("Ending").transform.Find("Rosto").Find("Left_Eye");
            Assert.False(GeneralScript.instance.hasdownloadedIitens);
            // When the download fails, the reloaded face keeps no sprite and hasdownloadedIitens
            // stays false.
            Assert.Null(Face(leftEye).sprite);
        }
        finally { ReadingFile.senha = password; }
    }
}
