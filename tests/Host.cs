/*
 * Brings the program up once per test process and then puts it into a known scene. Start clears
 * the captured logs on every call. Menu, EmptyScene and Lesson build on Start by loading scenes
 * and waiting on flags. The assembly attribute runs the tests one at a time because they share
 * these statics and the engine's scenes.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Example;
using LessonsPortal;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the portal and registers the example's scenes once, as the program's start does.</summary>
public static class Host
{
    static bool started;

    /// <summary>
    /// CallerFilePath is filled in when the caller is compiled, so the result is the directory of
    /// the calling source file, not the working directory.
    /// </summary>
    public static string Here([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

    public static void Start()
    {
        Engine.Logs.Clear();
        // Logs are cleared before this early return, so Host.Logged only sees what the current
        // test produced.
        if (started) return;
        started = true;
        Portal.Start();
        Scenes.Register();
        // Scene 9 is registered with an empty setup action so that EmptyScene has a scene with no
        // contents.
        Engine.RegisterScene(9, () => { });
        Engine.ResourceFolders.Add(Path.Combine(Here(), "data/Resources"));
    }

    public static void Menu()
    {
        Start();
        Engine.LoadScene(0);
        Assert.True(Engine.RunUntil(() => GameObject.Find("ControlAnime").GetComponent<Animator>().GetBool("start")));
    }

    public static void EmptyScene()
    {
        Start();
        Engine.LoadScene(9);
    }

    public static void Lesson()
    {
        Start();
        Engine.LoadScene(0);
        Assert.True(Engine.RunUntil(() => ReadingFile.instance.canGo));
        Engine.LoadScene(1);
        Assert.True(Engine.RunUntil(() => GeneralScript.instance.hasdownloadedIitens));
    }

    public static void Run(IEnumerator routine, int frames = 10)
    {
        // Each call puts a new Runner object in the scene to host the coroutine. A routine that
        // needs more than the given frames is left unfinished, which is why some callers pass 1
        // and then wait with RunUntil.
        new GameObject("Runner").AddComponent<ConfirmCoroutineRunning>().StartCoroutine(routine);
        Engine.RunFrames(frames);
    }

    public static bool Logged(string text) => Engine.Logs.Any(l => l.Contains(text));
}
