/*
 * Checks the menu scene built from the portal's course data. Host.Menu waits for the menu's start
 * animation flag, and the tests then read the course title and the lesson cards under Content
 * Aulas. JsonRobots edits the portal's robot records for a single test and restores them, so login
 * failures can be tried without affecting later tests. The robot-login, certificate and scroll
 * cases call the components directly.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LessonsPortal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static Transform Cards => GameObject.Find("Content Aulas").transform;
    static string CardText(int i) => Cards.GetChild(i).gameObject.GetComponentInChildren<Text>().text;
    static string Course => GameObject.Find("txtClass").GetComponent<Text>().text;

    [Fact]
    public void MenuFillsWithThePortalsCoursesAndLessons()
    {
        string leftover = Path.Combine(Application.persistentDataPath, "video.mp4");
        // A file left from earlier in the persistent data folder is expected to be deleted when
        // the menu starts.
        File.WriteAllText(leftover, "old");

        Host.Menu();

        Assert.Equal("English Starter", Course);
        // There are always 20 cards. Cards beyond the course's lessons have empty text, and a card
        // for a lesson that isn't open, such as card 2, is not interactable.
        Assert.Equal(20, Cards.childCount);
        Assert.Equal(new[] { "Hello!", "Colors", "Numbers", "" }, Enumerable.Range(0, 4).Select(CardText));
        Assert.True(Cards.GetChild(0).GetComponent<Button>().interactable);
        Assert.False(Cards.GetChild(2).GetComponent<Button>().interactable);
        Assert.NotNull(GameObject.Find("Left"));
        Assert.NotNull(GameObject.Find("Right"));
        Assert.False(File.Exists(leftover));
    }

    [Fact]
    public void RobotWithoutLoginLeavesTheMenuWaiting()
    {
        Host.Start();
        JsonRobots(robots =>
        {
            robots.Clear();
            Engine.LoadScene(0);
            // With no robot records, the missing-data message is logged, canGo never turns true
            // and no cards are built.
            Assert.True(Engine.RunUntil(() => Host.Logged("Nenhum dado encontrado")));
            Engine.RunFrames(50);
            Assert.False(ReadingFile.instance.canGo);
            Assert.Equal(0, Cards.childCount);
        });
    }

    [Fact]
    public void RefusedPupilLoginShowsNoCourses()
    {
        Host.Start();
        JsonRobots(robots =>
        {
            // A wrong password for the first robot makes the pupil login fail. The menu then shows
            // no courses, no cards and no arrows.
            robots[0]["password"] = "errada";
            Host.Menu();
            Assert.Equal("No courses available!", Course);
            Assert.Equal(0, Cards.childCount);
            Assert.Null(GameObject.Find("Left"));
        });
    }

    [Fact]
    public void ChangeCourseWrapsAtBothEndsAndRebuildsTheCards()
    {
        Host.Menu();
        MenuController menu = MenuController.instance;

        // There are two courses, so +1 from the first goes to the second. Another +1 wraps back to
        // the first, and -1 from the first wraps to the last.
        menu.ChangeCourse(1);
        Engine.RunFrames(10);
        Assert.Equal("Robot Friends", Course);
        Assert.Equal(new[] { "Meet the robot", "" }, new[] { CardText(0), CardText(1) });
        Assert.Equal(20, Cards.childCount);

        menu.ChangeCourse(1);
        Engine.RunFrames(10);
        Assert.Equal("English Starter", Course);
        Assert.Equal("Hello!", CardText(0));

        menu.ChangeCourse(-1);
        Engine.RunFrames(10);
        Assert.Equal("Robot Friends", Course);
    }

    [Fact]
    public void ScrollTogglesAndIgnoresASecondPressWithinATenthOfASecond()
    {
        Host.Menu();
        Animator anime = GameObject.Find("ControlAnime").GetComponent<Animator>();

        MenuController.instance.Scroll();
        // The second press in the same frame falls inside the tenth-of-a-second window and is
        // ignored, so the scroll stays down.
        MenuController.instance.Scroll();
        Assert.True(anime.GetBool("downScroll"));

        // Six frames are enough to pass that window, so the next press toggles the scroll back up.
        Engine.RunFrames(6);
        MenuController.instance.Scroll();
        Assert.False(anime.GetBool("downScroll"));
    }

    [Fact]
    public void CardPressFadesAndEntersTheLesson()
    {
        Host.Menu();
        Transform card = Cards.GetChild(1);

        card.GetComponent<ClassControl>().EnterClass();
        Engine.RunFrames(2);
        // Two frames after the press, the card's first child has started fading below full alpha.
        Assert.True(card.GetChild(0).GetComponent<CanvasGroup>().alpha < 1);

        Assert.True(Engine.RunUntil(() => GameObject.Find("GeneralScript") != null, 200));
        // Entering card 1 stores its name, description and class id in PlayerPrefs for the lesson
        // scene.
        Assert.Equal("Colors", PlayerPrefs.GetString("NomeAula"));
        Assert.Equal("Red, blue and green", PlayerPrefs.GetString("Desc"));
        Assert.Equal(1002, PlayerPrefs.GetInt("idClass"));
    }

    [Fact]
    public void RobotLoginAndMicrophoneAreRegisteredAndReadBack()
    {
        Host.Start();
        JsonRobots(robots =>
        {
            // The coroutine gets one frame, and RunUntil then waits for the success log, since the
            // write may take longer.
            Host.Run(RobotData.RegisterRobotLogin(77, 8, 2, "nova", "escola_nova", 0), 1);
            Assert.True(Engine.RunUntil(() => Host.Logged("Login registrado com sucesso!")));
            // Result blocks on the task, and the record read back must hold all six values that
            // were registered.
            RobotData.RobotLoginData login = RobotData.GetRobotLogin().Result;
            Assert.Equal((77, 8, 2, "nova", "escola_nova", 0), (login.idusers, login.idunits, login.idusertype, login.password, login.db, login.micro));

            Host.Run(RobotData.RegisterRobotMicro("1"), 1);
            Assert.True(Engine.RunUntil(() => Host.Logged("Microfone atualizado com sucesso!")));
            Assert.Equal(1, RobotData.GetRobotLogin().Result.micro);
        });
    }

    /// <summary>
    /// Exposes the protected ValidateCertificate so the test can call it with raw bytes.
    /// </summary>
    class CertificateCheck : BypassCertificateHandler
    {
        public bool Check(byte[] certificate) => ValidateCertificate(certificate);
    }

    [Fact]
    public void CertificateCheckAcceptsThePortalAndRefusesAnUntrustedOneOrAnotherHost()
    {
        var check = new CertificateCheck { host = "lessons-portal.example" };
        byte[] portal = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(Host.Here(), "../stubs/LessonsPortal/cert/portal.crt"))).RawData;
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=lessons-portal.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // This self-signed certificate has the same subject name as the portal's. Refusing it
        // shows the check compares more than the name.
        byte[] untrusted = request.CreateSelfSigned(System.DateTimeOffset.Now, System.DateTimeOffset.Now.AddDays(1)).RawData;

        Assert.True(check.Check(portal));
        Assert.False(check.Check(untrusted));
        // Bytes that are not a certificate give false instead of throwing.
        Assert.False(check.Check(new byte[] { 1, 2, 3 }));
        // The portal's own certificate is refused when the handler's host is a different name.
        Assert.False(new CertificateCheck { host = "localhost" }.Check(portal));
    }

    /// <summary>Changes the portal's robots for one test and puts them back.</summary>
    static void JsonRobots(System.Action<System.Text.Json.Nodes.JsonArray> change)
    {
        // The records are deep-cloned and put back in finally, so later tests see them unchanged
        // even when an assertion fails.
        var saved = Portal.Data["robots"].DeepClone();
        try { change(Portal.Data["robots"].AsArray()); }
        finally { Portal.Data["robots"] = saved; }
    }
}
