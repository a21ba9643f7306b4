// Stand-in for the Unity engine, not the engine itself: the frame loop, time, input, saved prefs and
// scene loading, written for this project from the calls that src/ and host/ make.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The stand-in's own frame loop, which the host runs once per frame of 0.02 s.</summary>
    public static class Engine
    {
        public const float frame = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<(MonoBehaviour target, string method, double due, float rate)> calls = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static float fixedTime;

        /// <summary>Every live object of the loaded scenes, depth first; prefabs are never in it.</summary>
        internal static List<GameObject> Scene() => roots.ToList().SelectMany(r => r.Tree()).Where(g => !g.destroyed).ToList();

        internal static List<T> InScene<T>() => Scene().SelectMany(g => g.components.OfType<T>()).ToList();

        /// <summary>Clears every object, call and clock, as a fresh start of the player does.</summary>
        public static void Reset()
        {
            foreach (var go in roots) go.Kill();
            roots.Clear();
            doomed.Clear();
            calls.Clear();
            Physics2D.contacts.Clear();
            Time.now = fixedTime = 0;
            Time.timeScale = 1;
            Application.hasQuit = false;
            SceneManager.pending = null;
        }

        public static void Frame()
        {
            Time.deltaTime = frame * Time.timeScale;
            Time.now += Time.deltaTime;
            foreach (var b in InScene<MonoBehaviour>()) Awake(b);
            foreach (var s in InScene<AudioSource>().Where(s => !s.woken))
            {
                s.woken = true;
                if (s.playOnAwake) s.Play();
            }
            foreach (var b in InScene<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                if (!b.gone) Send(b, "Start");
            }
            for (fixedTime += Time.deltaTime; fixedTime > frame - 0.0001f; fixedTime -= frame)
            {
                Broadcast("FixedUpdate");
                Physics2D.Step();
            }
            Broadcast("Update");
            foreach (var call in calls.ToList())
            {
                if (call.due > Time.now + 0.000001) continue;
                calls.Remove(call);
                if (call.rate > 0) calls.Add((call.target, call.method, call.due + call.rate, call.rate));
                if (!call.target.gone) Send(call.target, call.method);
            }
            foreach (var a in InScene<Animator>())
                if (a.enabled) a.Step();
            Broadcast("LateUpdate");
            Input.pressed.Clear();
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (var go in doomed)
                if (go.transform.parent is null) roots.Remove(go); else go.transform.parent.children.Remove(go.transform);
            doomed.Clear();
            calls.RemoveAll(c => c.target.gone);
            if (SceneManager.pending == null) return;
            foreach (var go in roots.ToList())
                if (!go.kept && roots.Remove(go)) go.Kill();
            SceneManager.active = SceneManager.pending;
            SceneManager.pending = null;
            SceneManager.scenes[SceneManager.active]();
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void Schedule(MonoBehaviour target, string method, float time, float rate) =>
            calls.Add((target, method, Time.now + time, rate));

        static void Broadcast(string message)
        {
            foreach (var go in Scene()) SendTo(go, message);
        }

        /// <summary>A message to every started, enabled script of the object that declares the method.</summary>
        internal static void SendTo(GameObject go, string message, params object[] args)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                if (b.started && b.enabled && !b.gone) Send(b, message, args);
        }

        /// <summary>Calls the method by name, private ones too; an exception is printed and the frame goes on.</summary>
        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { E, S }

    /// <summary>The host sets what is held or pressed; a pressed key is down for the coming frame only.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static bool mouseHeld;
        public static Vector3 mousePosition;

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
    }

    /// <summary>Save writes the prefs to a plain file, one "key TAB value" a line, which Load reads back.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void Load(string path)
        {
            file = path;
            values.Clear();
            if (File.Exists(path))
                foreach (var pair in File.ReadAllLines(path).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2))
                    values[pair[0]] = pair[1];
        }

        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void Save() => File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Application
    {
        /// <summary>The stand-in's own: set by Quit, it ends the host's frame loop.</summary>
        public static bool hasQuit;

        public static void Quit() => hasQuit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The stand-in's own: the host's builder for each scene name, in place of the scene files.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending, active;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>At the end of the frame every object that DontDestroyOnLoad does not keep goes, and the scene is built.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => pending = sceneName;
    }
}
