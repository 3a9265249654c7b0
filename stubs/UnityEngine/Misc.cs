// Stand-in for the smaller UnityEngine classes (Time, Debug, Application, Screen, attributes, audio, renderers, assets): the Unity engine is not on these machines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// All three write to standard error instead of Unity's console and log file. They add
        /// plain "Warning: " and "Error: " prefixes and no stack trace.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity opens the URL in a browser and quits the player. This stub only adds the URL to
        /// EngineHost.OpenedUrls, and Quit only sets EngineHost.QuitRequested.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// The new size shows at once here, whereas Unity applies a resolution change only when the
        /// current frame ends. The refresh rate argument is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public bool active => true;
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// Unity keeps the header text in the attribute's header field. This stub discards it, and
        /// InspectorNameAttribute discards the display name the same way.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorNameAttribute : PropertyAttribute
    {
        public InspectorNameAttribute(string displayName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }

    // ---- assets ----

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        /// <summary>
        /// blank placeholder art: a small square
        /// </summary>
        public virtual int width => 256;
        public virtual int height => 256;
    }

    public sealed class Texture2D : Texture { }

    public sealed class AudioClip : Object
    {
        internal float len = 1;
        public float length => len;
    }

    /// <summary>
    /// No audio output: the source records what it plays, Dump() shows it
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        readonly List<(AudioClip clip, float until)> shots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        /// <summary>
        /// Unity clamps volume to 0..1. This stub stores any value, and DumpState shows it whenever
        /// it is not 1.
        /// </summary>
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length) || Shots().Any();

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop()
        {
            playing = false;
            shots.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) shots.Add((clip, Time.time + clip.length));
        }

        IEnumerable<AudioClip> Shots()
        {
            shots.RemoveAll(s => Time.time > s.until);
            return shots.Select(s => s.clip);
        }

        protected internal override string DumpState()
        {
            var names = Shots().Select(c => c.name).ToList();
            if (playing && clip != null && (loop || Time.time - startedAt < clip.length)) names.Insert(0, clip.name + (loop ? " (loop)" : ""));
            return UI.DumpText.Join(names.Count == 0 ? null : "plays " + string.Join(", ", names), volume != 1 ? "volume=" + UI.DumpText.Num(volume) : null);
        }

        internal override void EngineDisable() => Stop();
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// Plays when its object is activated (play on awake), stops when it is deactivated
    /// </summary>
    public sealed class ParticleSystem : Behaviour
    {
        bool playing, paused;

        public bool isStopped => !playing && !paused;

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            paused |= playing;
            playing = false;
        }

        internal override void EngineEnable() => Play();
        internal override void EngineDisable() => playing = paused = false;

        protected internal override string DumpState() => playing ? "playing" : paused ? "paused" : null;
    }

    public sealed class CircleCollider2D : Behaviour
    {
    }

    /// <summary>
    /// UI world coordinates are screen pixels (an overlay canvas), so the main camera maps a point to itself
    /// </summary>
    public sealed class Camera : Behaviour
    {
        static Camera mainCam;

        public static Camera main => mainCam ??= new GameObject("Main Camera", false, true).AddComponent<Camera>();
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
