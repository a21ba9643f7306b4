// Stand-in for the Unity engine, not the engine itself: camera, light, animator, audio, UI text and
// events, written for this project from the calls that src/ and host/ make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A plain orthographic view, 10 units high on a screen of 800 by 600 pixels, centred on the camera.</summary>
    public class Camera : Behaviour
    {
        const float height = 10, pixelWidth = 800, pixelHeight = 600, width = height * pixelWidth / pixelHeight;
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        public static Camera main => Engine.InScene<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / width + 0.5f, (p.y - c.y) / height + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * width, c.y + (v.y - 0.5f) * height, c.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), new Vector3(0, 0, 1));
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// In place of the animator controller and clips: each state starts on its trigger, lasts its seconds
    /// (times speed) and sends its events to the scripts on this object, then the default state loops.
    /// A trigger or float with no state has no effect here.
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public string name;
            public float length;
            public (float at, string method)[] events;
        }

        public float speed = 1;
        Dictionary<string, State> byTrigger = new Dictionary<string, State>();
        State idle = new State { name = "Idle", events = new (float, string)[0] };
        [NonSerialized] State current;
        [NonSerialized] float clock;

        /// <summary>The stand-in's own, for the host: the state that a trigger starts.</summary>
        public void AddState(string trigger, string state, float length, params (float at, string method)[] events) =>
            byTrigger[trigger] = new State { name = state, length = length, events = events };

        /// <summary>The stand-in's own, for the host: the looping default state.</summary>
        public void SetDefault(string state, float length, params (float at, string method)[] events) =>
            idle = new State { name = state, length = length, events = events };

        public void SetTrigger(string name)
        {
            if (!byTrigger.TryGetValue(name, out var state)) return;
            current = state;
            clock = 0;
        }

        public void SetFloat(string name, float value)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = (current ?? idle).name };

        internal void Step()
        {
            var state = current ?? idle;
            if (state.length <= 0) return;
            float from = clock;
            clock += Time.deltaTime * speed;
            foreach (var e in state.events)
                if (e.at >= from && e.at < clock) Engine.SendTo(go, e.method);
            if (clock < state.length || state != current) clock %= state.length;
            else (current, clock) = (null, 0);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>The speaker prints a line for each sound, naming the source's object and the clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>The stand-in's own: play the clip when the object wakes, as the engine's setting of that name does.</summary>
        public bool playOnAwake;
        [NonSerialized] internal bool woken;
        [NonSerialized] bool paused;

        public void Play()
        {
            paused = false;
            Console.WriteLine($"[audio] {name}: {clip?.name}");
        }

        public void Pause()
        {
            if (!paused) Console.WriteLine($"[audio] {name}: paused");
            paused = true;
        }

        public void UnPause()
        {
            if (paused) Console.WriteLine($"[audio] {name}: {clip?.name} again");
            paused = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToList()) call();
        }

        /// <summary>For Instantiate: the same listeners, on the objects that remap gives.</summary>
        internal UnityEvent Copy(Func<object, object> remap)
        {
            var copy = new UnityEvent();
            foreach (var call in calls)
                copy.calls.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(call.Target), call.Method));
            return copy;
        }
    }
}
