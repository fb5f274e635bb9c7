// Stand-in for the Unity engine, not the engine itself: the frame loop that the host drives, coroutines,
// simulated time, scene loads, and the host's few calls (scenes, frames, mouse, content, folders).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.AddressableAssets;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly FrameContext context = new FrameContext();
        internal static bool building;
        internal static int pendingScene = -1;
        internal static int requests;
        internal static int frameCount;
        internal static double time;
        internal static bool mouseHeld;

        /// <summary>Every message that Debug printed, in order.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>The Resources folders, searched in order; the program's own is in its output folder.</summary>
        public static readonly List<string> ResourceFolders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
        public static bool QuitRequested { get; internal set; }
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "Program");

        public static IEnumerable<GameObject> Scene => objects.Where(o => o.activeInHierarchy).ToList();

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Builds scene index now, as the first scene of the program is loaded.</summary>
        public static void LoadScene(int index)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { BuildScene(index); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void HoldMouse(bool held) => mouseHeld = held;

        /// <summary>Addressables content: its address, the asset, the bytes still to download, its labels.</summary>
        public static void AddAddressable(string address, Object asset, long bytesToDownload, params string[] labels) =>
            Addressables.entries[address] = new Addressables.Entry { asset = asset, bytes = bytesToDownload, labels = labels };

        /// <summary>How many loads of an address are held and not released.</summary>
        public static int AddressableLoads(string address) => Addressables.entries[address].loads;

        /// <summary>Takes an object and its children out of the scene, as a prefab that Instantiate copies.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            void Detach(GameObject o)
            {
                o.inScene = false;
                objects.Remove(o);
                foreach (Transform child in o.transform.children) Detach(child.gameObject);
            }
            Detach(root);
            root.transform.parent = null;
            return root;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 20000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Runs frames until web requests, async code and timed waits have been over for 30 frames.</summary>
        public static void RunUntilIdle(int maxFrames = 20000)
        {
            int idle = 0;
            for (int i = 0; i < maxFrames && idle < 30; i++)
            {
                Frame();
                bool busy = requests > 0 || context.operations > 0 || !context.queue.IsEmpty || pendingScene >= 0
                    || coroutines.Any(c => c.timed);
                idle = busy ? 0 : idle + 1;
            }
        }

        public static void Frame()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                frameCount++;
                time += Step;
                if (requests > 0 || context.operations > 0) Thread.Sleep(1);
                foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && !b.started))
                {
                    b.started = true;
                    b.Send("Start");
                }
                foreach (MonoBehaviour b in Behaviours()) b.Send("FixedUpdate");
                foreach (MonoBehaviour b in Behaviours()) b.Send("Update");
                foreach (Coroutine c in coroutines.ToList()) c.Resume();
                coroutines.RemoveAll(c => c.done);
                while (context.queue.TryDequeue(out var work))
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogError(e); }
                }
                foreach (Object o in toDestroy.ToList()) o.Kill();
                toDestroy.Clear();
                if (pendingScene >= 0) BuildScene(pendingScene);
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList();

        static void BuildScene(int index)
        {
            pendingScene = -1;
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) o.Kill();
            objects.Clear();
            coroutines.Clear();
            building = true;
            try { scenes[index](); }
            finally { building = false; }
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) o.Wake();
        }

        class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal int operations;
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        }
    }

    /// <summary>What a coroutine can wait on until it is done: async operations, web requests, downloads.</summary>
    internal interface IWait
    {
        bool IsDone { get; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        Func<bool> ready;
        internal bool done, timed;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.owner = owner;
            stack.Push(routine);
            Engine.coroutines.Add(this);
            Run();
        }

        internal void Resume()
        {
            if (done) return;
            if (!owner || !owner.gameObject.activeInHierarchy) done = true;
            else if (ready()) Run();
        }

        void Run()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    break;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(yielded);
                return;
            }
            done = true;
        }

        void Wait(object yielded)
        {
            int frame = Engine.frameCount;
            timed = yielded is WaitForSeconds || yielded is IWait;
            switch (yielded)
            {
                case WaitForSeconds w:
                    double until = Engine.time + w.seconds - 1e-6;
                    ready = () => Engine.time >= until;
                    break;
                case Coroutine c:
                    ready = () => c.done;
                    break;
                case IWait w:
                    ready = () => w.IsDone;
                    break;
                default:
                    ready = () => Engine.frameCount > frame;
                    break;
            }
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Time is simulated, so a real-time wait counts the same frames as a scaled one.</summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    /// <summary>
    /// Resumes the coroutine in the next frame, like any other yielded object here; in Unity it
    /// resumes at the end of the same frame.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Also resumes in the next frame, after Update, where Unity resumes it after the next physics
    /// step, before Update.
    /// </summary>
    public class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction, IWait
    {
        internal Func<bool> done;
        public bool isDone => done();
        bool IWait.IsDone => isDone;
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02, one simulated step, where in Unity it is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => Engine.Step;
    }

    public static class Input
    {
        /// <summary>
        /// Only the left button, held by the host, reads as pressed; Unity also reports buttons 1
        /// and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + message;
            lock (Engine.Logs) Engine.Logs.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Appends the context's name to the message, where Unity keeps the message as it is and
        /// links the context object in the console.
        /// </summary>
        public static void LogError(object message, Object context) => Write("Error: ", message + " (" + context?.name + ")");
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, where Unity's float Range can return
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory only and are lost when the program ends, where Unity saves them
        /// between runs.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetString(string key, string value) => values[key] = value;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out object v) ? v as string : "";
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public static string persistentDataPath => Directory.CreateDirectory(Engine.PersistentDataPath).FullName;
        public static string productName => "Program";
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the machine.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Only raises QuitRequested for the host to stop on, where Unity closes the player itself.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }
}
