// Stand-in for the Unity engine's services that the game's scripts call: input, saved preferences,
// scene loading, quitting, the cursor, the log, and audio, animation and rendering components that
// keep their values and draw nothing. Sounds are printed ("sound: NAME"), as there is no audio device.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { F1, F2, F3, F4, Joystick1Button3 }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>The host's own: holds an axis ("Horizontal", "Vertical") at a value until set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>The host's own: the key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        internal static void EndFrame() => down.Clear();
    }

    /// <summary>Kept in FilePath, read on first use and written by Save.</summary>
    public static class PlayerPrefs
    {
        /// <summary>The stand-in's own: where the preferences are kept.</summary>
        public static string FilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "unity-standin", "playerprefs.txt");
        static Dictionary<string, object> loaded;

        static Dictionary<string, object> Values
        {
            get
            {
                if (loaded != null) return loaded;
                loaded = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var parts in File.ReadAllLines(FilePath).Select(line => line.Split('\t')).Where(p => p.Length == 3))
                        loaded[parts[0]] = parts[1] == "i" ? int.Parse(parts[2]) : parts[1] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : parts[2];
                return loaded;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + (p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : p.Value.ToString())));
        }
    }

    public static class Application
    {
        public static event System.Action quitting;

        /// <summary>Saves the preferences, as the engine does when the application quits.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogWarning(object message) => System.Console.WriteLine("warning: " + message);
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class SpriteRenderer : Component { }
    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => System.Console.WriteLine("sound: " + clip?.name);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> values = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetTrigger(string name) => values[name] = true;
        public bool GetBool(string name) => values.TryGetValue(name, out var value) && value;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public Material material = new Material();

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static string pending;
        static Scene active;

        /// <summary>Raised after a load, with the new scene empty: the host builds it here.</summary>
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// At the end of the frame, every object of the scene is destroyed and the named one loads;
        /// its behaviours wake once the sceneLoaded handlers have built it.
        /// </summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            active = new Scene { name = pending };
            pending = null;
            Engine.Unload();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            Engine.Wake();
        }
    }
}
