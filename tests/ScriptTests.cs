/*
 * Tests components one at a time. Most tests start from the empty scene, attach a single component
 * with its fields set by hand, advance frames, and read the outcome from text, sprites, child
 * counts, files or captured logs. The cases cover narration, bundle downloading, the file cache,
 * resource loading, the microphone file, the menu background grid, face frame playback, the frame
 * counter and copy creation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void NarrationPlaysEachClipWithItsTextAndSpriteAndPlaysAgainFromTheStart()
    {
        Host.EmptyScene();
        GameObject narrator = new GameObject("Narrador");
        AudioPlay play = narrator.AddComponent<AudioPlay>();
        play.audioSource = narrator.AddComponent<AudioSource>();
        play.text = narrator.AddComponent<Text>();
        play.slotimagem = narrator.AddComponent<Image>();
        play.audioClips = new[] { Resources.Load<AudioClip>("GamesSong/jazzy"), Resources.Load<AudioClip>("GamesSong/sunny") };
        play.texts = new[] { "Olá", "Tchau" };
        play.images = new[] { Resources.Load<Sprite>("Load"), Resources.Load<Sprite>("Itens/olhos_azuis") };

        Engine.RunFrames(2);
        // Two frames in, the first clip plays with its text and sprite. Six frames later the
        // narration has moved on to the second entry.
        Assert.Equal(("Olá", play.images[0], play.audioClips[0]), (play.text.text, play.slotimagem.sprite, play.audioSource.clip));
        Engine.RunFrames(6);
        Assert.Equal(("Tchau", play.images[1], play.audioClips[1]), (play.text.text, play.slotimagem.sprite, play.audioSource.clip));
        Assert.True(play.audioSource.isPlaying);

        Engine.RunFrames(10);
        // ButtonAction restarts the narration from the first entry.
        play.ButtonAction();
        Engine.RunFrames(1);
        Assert.Equal("Olá", play.text.text);

        Engine.RunFrames(2);
        play.ButtonAction();
        // Pressed again, the narration reaches the second entry seven frames later and is silent
        // six frames after that, so it does not loop.
        Engine.RunFrames(7);
        Assert.Equal("Tchau", play.text.text);
        Engine.RunFrames(6);
        Assert.False(play.audioSource.isPlaying);
    }

    [Fact]
    public void AssetBundleFromAUrlGivesTheNamedAssetAgainAndAnErrorWithoutABundle()
    {
        Host.EmptyScene();
        string bundle = Path.GetTempFileName(), page = Path.GetTempFileName();
        File.WriteAllText(bundle, "UnityFS\nCubo\n");
        File.WriteAllText(page, "<html></html>");
        BAManager manager = new GameObject("BAManager").AddComponent<BAManager>();
        manager.assetURLs = new List<string> { "file://" + bundle, "file://" + page };

        manager.LoadFromInternet(0, "Cubo");
        // The load runs asynchronously, so loadedObject is still null right after the call.
        Assert.Null(manager.loadedObject);
        Assert.True(Engine.RunUntil(() => manager.loadedObject != null, 500));
        Assert.Equal("Cubo", manager.loadedObject.name);

        manager.loadedObject = null;
        // Loading the same URL and name a second time must give the object again.
        manager.LoadFromInternet(0, "Cubo");
        Assert.True(Engine.RunUntil(() => manager.loadedObject != null, 500));

        manager.loadedObject = null;
        // The second URL points to an HTML page, so the error is logged and loadedObject stays
        // null.
        manager.LoadFromInternet(1, "Cubo");
        Assert.True(Engine.RunUntil(() => Host.Logged("Error fetching asset bundle!"), 500));
        Assert.Null(manager.loadedObject);
    }

    [Fact]
    public void CacheGivesBackWhatWasSavedAndThrowsForAMissingFile()
    {
        Host.EmptyScene();
        CacheController cache = new GameObject("Cache").AddComponent<CacheController>();
        Engine.RunFrames(1);
        var entry = new ClassContents { nome_ID = "aula_1002", gameCache = new byte[] { 0, 1, 254 }, idClass = "1002", contentJson = "{\"a\":1}", isHomework = true };

        cache.SaveCache(new List<ClassContents> { entry }, "cache.json");

        Assert.True(cache.HasFile("cache.json"));
        ClassContents back = cache.LoadCache("cache.json").Single();
        Assert.Equal((entry.nome_ID, entry.idClass, entry.contentJson, true), (back.nome_ID, back.idClass, back.contentJson, back.isHomework));
        // The byte array must come back byte for byte, including the 254, alongside the text
        // fields and the flag.
        Assert.Equal(entry.gameCache, back.gameCache);
        Assert.False(cache.HasFile("nada.json"));
        // HasFile answers false for a missing file, but LoadCache throws FileNotFoundException
        // instead of returning empty.
        Assert.Throws<FileNotFoundException>(() => cache.LoadCache("nada.json"));
    }

    [Fact]
    public void ResourcesWrappersAndLoadPngReadFilesOrGiveNull()
    {
        Host.Start();
        Assert.IsType<Sprite>(AddressableResources.Load<Sprite>("Load"));
        // Without a type argument, Load returns the Texture2D for the same name whose Sprite was
        // loaded above.
        Assert.IsType<Texture2D>(AddressableResources.Load("Load"));
        Assert.Equal(0.1f, ((AudioClip)AddressableResources.Load("GamesSong/jazzy", typeof(AudioClip))).length);
        // Ending holds the three prefabs that SetParticles instantiates in the lesson tests.
        Assert.Equal(3, AddressableResources.LoadAll("Ending", typeof(GameObject)).Length);
        Assert.Null(AddressableResources.Load<Sprite>("Nada"));

        string png = Path.GetTempFileName();
        // The assertion below expects these bytes to give a 3 by 2 texture.
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 });
        Texture2D texture = ReadingFile.LoadPNG(png);
        Assert.Equal((3, 2), (texture.width, texture.height));
        // A path that doesn't exist gives null rather than an exception.
        Assert.Null(ReadingFile.LoadPNG(png + ".nada"));
    }

    [Fact]
    public void UpdateMicroWritesTheValue()
    {
        Host.EmptyScene();
        ReadingFile reading = new GameObject("ReadingFile").AddComponent<ReadingFile>();
        Engine.RunFrames(1);

        reading.UpdateMicro(3);

        // The expected path replaces Program with RobotIngles in persistentDataPath and appends
        // micro.txt directly.
        Assert.Equal("3", File.ReadAllText(Application.persistentDataPath.Replace("Program", "RobotIngles") + "micro.txt"));
    }

    [Fact]
    public void MenuBackgroundFillsTheGridDriftsAndHidesOffScreen()
    {
        Host.EmptyScene();
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject model = Engine.MakePrefab(new GameObject("Item"));
        model.AddComponent<Image>();
        model.AddComponent<Menu_Item>();
        GameObject background = new GameObject("Itens");
        CanvasGroup group = background.AddComponent<CanvasGroup>();
        Menu_CreateItens create = background.AddComponent<Menu_CreateItens>();
        create.objModel = model;
        create.sprites = new List<Sprite> { Resources.Load<Sprite>("Load") };

        Engine.RunFrames(150);
        List<Transform> items = Enumerable.Range(0, background.transform.childCount).Select(background.transform.GetChild).ToList();
        // After 150 frames the grid holds 36 items, each with a sprite and at full scale.
        Assert.Equal(36, items.Count);
        Assert.All(items, item => Assert.NotNull(item.GetComponent<Image>().sprite));
        Assert.All(items, item => Assert.Equal(1, item.localScale.x));

        RectTransform rect = items[0].GetComponent<Menu_Item>().rect;
        rect.anchoredPosition = new Vector2(0, 224.9f);
        Engine.RunFrames(1);
        // An item at y 224.9 is past the wrap point after one more frame and reappears at -225.
        Assert.Equal(-225, rect.anchoredPosition.y);

        Assert.Equal(1, group.alpha);
        background.transform.localPosition = new Vector3(-1000, 0, 0);
        Engine.RunFrames(1);
        // Moving the background far off to the left makes its CanvasGroup fully transparent.
        Assert.Equal(0, group.alpha);
    }

    [Fact]
    public void FaceFramesRunWithThreeDigitNamesAndNullForAMissingFrame()
    {
        Host.EmptyScene();
        GameObject o = new GameObject("Mitsuku");
        MitsukuFace face = o.AddComponent<MitsukuFace>();
        face.img = o.AddComponent<Image>();
        face.audio = o.AddComponent<AudioSource>();
        face.audio.clip = Resources.Load<AudioClip>("GamesSong/jazzy");

        // Playback starts at frame 9 at once, with names padded to three digits as olhar009, and
        // the sound starts with it.
        face.StartCoroutine(face.runAnimeGlass("olhar", "Teste", 11, 9));
        Assert.Equal("olhar009", face.img.sprite.name);
        Assert.True(face.audio.isPlaying);
        Engine.RunFrames(2);
        Assert.Equal("olhar010", face.img.sprite.name);
        Engine.RunFrames(2);
        // Each frame lasts two engine frames. After olhar010 the next sprite is missing, so the
        // image becomes null instead of keeping the last frame.
        Assert.Null(face.img.sprite);
    }

    [Fact]
    public void FpsShowsTheFramesOfEachSecond()
    {
        Host.EmptyScene();
        GameObject o = new GameObject("FPS");
        Text text = o.AddComponent<Text>();
        o.AddComponent<FPS>();

        Engine.RunFrames(101);

        // After 101 frames the counter shows 50 frames for the last full second.
        Assert.Equal("50", text.text);
    }

    [Fact]
    public void CopiesAreMadeUnderAllignAndNoneForZero()
    {
        Host.EmptyScene();
        GameObject prefab = Engine.MakePrefab(new GameObject("Quadrado"));
        CriarQuadrado three = new GameObject("Tres").AddComponent<CriarQuadrado>();
        CriarQuadrado none = new GameObject("Nenhum").AddComponent<CriarQuadrado>();
        (three.prefab, three.allign, three.NumerosQuadrados) = (prefab, new GameObject("Grade").transform, 3);
        (none.prefab, none.allign, none.NumerosQuadrados) = (prefab, new GameObject("Vazia").transform, 0);

        // One frame is enough for 3 copies to appear under allign, and a count of 0 makes none.
        Engine.RunFrames(1);

        Assert.Equal(3, three.allign.childCount);
        Assert.Equal(0, none.allign.childCount);
    }
}
