// Stand-in for the Unity engine, not the engine itself: values, assets and the few components that the
// scripts of src/ use, each doing the least that lets them run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public class Sprite : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size of a PNG from its header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the width and height are read, from big-endian fields of a PNG header, and no
            // pixels are decoded, unlike Unity, which decodes PNG and JPG data.
            if (data.Length < 24) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>A clip whose length is read from a WAV file's header.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
            int at = 12;
            while (at + 8 <= wav.Length && Encoding.ASCII.GetString(wav, at, 4) != "data") at += 8 + BitConverter.ToInt32(wav, at + 4);
            int size = at + 8 <= wav.Length ? BitConverter.ToInt32(wav, at + 4) : 0;
            return new AudioClip { name = name, length = (float)size / (rate * channels * bits / 8) };
        }
    }

    public class AudioSource : Component
    {
        double startedAt;
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play()
        {
            startedAt = Engine.time;
            playing = clip != null;
        }

        public bool isPlaying => playing && (loop || Engine.time - startedAt < clip.length);
    }

    /// <summary>Keeps the parameters; no clips run, and their events are the host's.</summary>
    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
    }

    public class ParticleSystem : Component
    {
        internal Color color;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { system = this };
        /// <summary>
        /// Nothing ever stops the system, so isPlaying stays true once set, unlike Unity, where a
        /// finished non-looping system stops playing.
        /// </summary>
        public void Play() => isPlaying = true;

        public struct MainModule
        {
            internal ParticleSystem system;
            public Color startColor { get => system.color; set => system.color = value; }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Camera : Component
    {
        /// <summary>
        /// Takes the first Camera found in the scene, whereas Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Scene.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>The screen is 1920 by 1080.</summary>
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / 1920, position.y / 1080, position.z);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            string file = Engine.ResourceFolders.Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                    .Where(f => Path.ChangeExtension(Path.GetRelativePath(folder, f), null).Replace('\\', '/') == path))
                .FirstOrDefault();
            return file == null ? null : FromFile(file, type);
        }

        public static Object[] LoadAll(string path, Type type) =>
            Engine.ResourceFolders.Select(folder => Path.Combine(folder, path)).Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f))
                .Select(f => FromFile(f, type)).Where(o => o != null).ToArray();

        static Object FromFile(string file, Type type)
        {
            if (loaded.TryGetValue((file, type), out Object cached) && cached) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                    if (type == typeof(Sprite)) asset = new Sprite { name = name };
                    else
                    {
                        var texture = new Texture2D(2, 2) { name = name };
                        texture.LoadImage(File.ReadAllBytes(file));
                        asset = texture;
                    }
                    break;
                case ".wav":
                    asset = AudioClip.FromWav(name, File.ReadAllBytes(file));
                    break;
                case ".prefab":
                    // The file's contents are not read: any prefab becomes an empty object named
                    // after the file, unlike Unity, which loads the saved hierarchy.
                    asset = Engine.MakePrefab(new GameObject(name));
                    break;
            }
            if (asset == null || !type.IsInstanceOfType(asset)) return null;
            return loaded[(file, type)] = asset;
        }
    }

    /// <summary>Reached only on Android, which the stand-in is not.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className) { }
        public T GetStatic<T>(string field) => throw new PlatformNotSupportedException();
        public T Call<T>(string method, params object[] args) => throw new PlatformNotSupportedException();
        public T CallStatic<T>(string method, params object[] args) => throw new PlatformNotSupportedException();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
