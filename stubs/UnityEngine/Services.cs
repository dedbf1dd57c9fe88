// Stand-in for the Unity engine (written here, not Unity's code): logging, storage, camera,
// animator and audio state, art placeholders and the GUI screen. Nothing is rendered or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Rollshot");

        /// <summary>
        /// This only prints the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Ints and floats kept in a small file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string File => System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Reload() => values = null;

        static Dictionary<string, string> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, string>();
            if (System.IO.File.Exists(File))
                foreach (string line in System.IO.File.ReadAllLines(File))
                {
                    string[] pair = line.Split('=', 2);
                    if (pair.Length == 2) values[pair[0]] = pair[1];
                }
            return values;
        }

        /// <summary>
        /// The whole file is rewritten on every set, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
            System.IO.File.WriteAllLines(File, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
            => Values().TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    /// <summary>Keeps the parameters that are set; there is no animation.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, int> parameters = new Dictionary<string, int>();

        /// <summary>
        /// A trigger stays at 1 and shares the table with the ints. Unity resets a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = 1;

        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept: length, channels, frequency and stream are ignored, so the clip
        /// has no samples or length.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    /// <summary>Keeps the playing state and position; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public int priority = 128;
        public bool loop;
        float startedAt, pausedTime;
        bool playing, paused;

        /// <summary>
        /// This stays true after Play until Stop or Pause, since no clip length is kept. Unity's
        /// turns false when a clip that doesn't loop ends.
        /// </summary>
        public bool isPlaying => playing && !paused;

        /// <summary>Stand-in only, for the host: paused and neither played nor stopped since.</summary>
        public bool isPaused => paused;

        /// <summary>Seconds played since the last Play (frozen while paused).</summary>
        public float time => paused || !playing ? pausedTime : Math.Max(0f, Time.time - startedAt);

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            pausedTime = 0f;
            startedAt = Time.time + delay;
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            if (!isPlaying) return;
            pausedTime = time;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Time.time - pausedTime;
        }
    }

    public class Texture : Object
    {
    }

    /// <summary>A blank placeholder: only its name tells which art it stands for.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public static class GUI
    {
        /// <summary>Puts the text on the stand-in's screen (Engine.screenText).</summary>
        public static string TextArea(Rect position, string text) => Engine.screenText = text;
    }
}
