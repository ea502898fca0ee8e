// Stand-in for the engine's animation: AnimationCurve, legacy Animation with clips and AnimationEvents, Animator states.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Curve;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set => m_Curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        // Cubic Hermite between the keys around the time; held at the first and last key outside them.
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (k[i + 1].time < time) i++;
            Keyframe a = k[i], b = k[i + 1];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (3f * s2 - 2f * s3) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    /// <summary>
    /// Only Default, Loop and ClampForever exist in this stub, while Unity also has Once, Clamp and
    /// PingPong; Advance stops a state at its end under any mode other than Loop or ClampForever,
    /// as Once would.
    /// </summary>
    public enum WrapMode { Default = 0, Loop = 2, ClampForever = 8 }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; } = "";
        public Object objectReferenceParameter { get; set; }

        /// <summary>The parameter the receiving method takes, as the engine picks it; null for none or no receiver.</summary>
        internal object ArgumentFor(GameObject target, out bool received)
        {
            received = false;
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.Find(mb.GetType(), functionName);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) return null;
                Type t = ps[0].ParameterType;
                if (t == typeof(int)) return intParameter;
                if (t == typeof(float)) return floatParameter;
                if (t == typeof(string)) return stringParameter;
                if (t == typeof(AnimationEvent)) return this;
                if (typeof(Object).IsAssignableFrom(t)) return objectReferenceParameter;
                return null;
            }
            return null;
        }
    }

    public class AnimationClip : Object
    {
        List<AnimationEvent> eventList = new List<AnimationEvent>();

        /// <summary>Stand-in: set by whoever makes the clip, as its curves would give it.</summary>
        public float length { get; set; }
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events
        {
            get => eventList.OrderBy(e => e.time).ToArray();
            set => eventList = (value ?? new AnimationEvent[0]).ToList();
        }
        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
    }

    public class AnimationState
    {
        internal double position;
        internal bool fresh;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        const double Epsilon = 1e-5;
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public AnimationClip clip
        {
            get => defaultClip;
            set
            {
                defaultClip = value;
                if (value != null && !states.Any(s => s.clip == value)) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public bool IsPlaying(string name) => this[name]?.enabled ?? false;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null) states.Add(s = new AnimationState { name = newName });
            s.clip = clip;
            s.wrapMode = clip.wrapMode;
        }

        public bool Play() => defaultClip != null && Play(states.First(s => s.clip == defaultClip).name);

        // Stops the other clips and plays this one; one already playing goes on without rewinding.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in states.Where(s => s != state)) StopState(s);
            if (!state.enabled)
            {
                state.position = 0;
                state.fresh = true;
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        static void StopState(AnimationState s) { s.enabled = false; s.position = 0; s.weight = 0f; }

        void OnEnable() { if (playAutomatically && defaultClip != null) Play(); }

        /// <summary>
        /// Playing a state here only moves its time and sends its clip's events, because clips in
        /// this stub have no curves and nothing is sampled or blended onto the object, whereas
        /// Unity applies the clip's curves to the animated properties each frame.
        /// </summary>
        internal override void EngineFrame()
        {
            if (!enabled) return;
            foreach (AnimationState s in states.ToArray())
                if (s.enabled) Advance(s, Time.deltaTime * s.speed);
        }

        void Advance(AnimationState s, double dt)
        {
            double length = s.length, from = s.position, to = from + dt;
            bool inclusive = s.fresh;
            s.fresh = false;
            WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
            var due = new List<AnimationEvent>();
            if (dt < 0)
            {
                s.position = Math.Max(0, to);
                if (s.position == 0 && mode != WrapMode.ClampForever) StopState(s);
                return;
            }
            if (to < length - Epsilon) { Collect(s.clip, from, to, inclusive, due); s.position = to; }
            else if (mode == WrapMode.Loop && length > 0)
            {
                Collect(s.clip, from, length, inclusive, due);
                for (to -= length; to >= length - Epsilon; to -= length) Collect(s.clip, 0, length, true, due);
                Collect(s.clip, 0, to, true, due);
                s.position = to;
            }
            else
            {
                Collect(s.clip, from, length, inclusive, due);
                if (mode == WrapMode.ClampForever) s.position = length;
                else StopState(s);
            }
            foreach (AnimationEvent e in due)
            {
                if (!gameObject.Running) break;
                object arg = e.ArgumentFor(gameObject, out bool received);
                if (received) gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
                else Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + s.name + "' has no receiver!");
            }
        }

        // Events in (from, to], or [from, to] at the start of a play or a loop, with a small tolerance for frame sums.
        static void Collect(AnimationClip clip, double from, double to, bool inclusive, List<AnimationEvent> into)
        {
            if (clip == null) return;
            double low = inclusive ? from - Epsilon : from + Epsilon;
            into.AddRange(clip.events.Where(e => e.time > low && e.time <= to + Epsilon));
        }
    }

    /// <summary>
    /// This stub's struct carries only normalizedTime, while Unity's AnimatorStateInfo also gives
    /// the state's hashes, length and loop flag.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        public float normalizedTime => m_NormalizedTime;
    }

    /// <summary>
    /// Only base-layer states added through AddState exist here, with no controller asset,
    /// parameters or transitions, so the current state changes only through Play, unlike a Unity
    /// Animator driven by its controller.
    /// </summary>
    public class Animator : Behaviour
    {
        internal class State { public string name; public int hash, pathHash; public float length; }

        List<State> states = new List<State>();
        int current;
        double position;
        public float speed { get; set; } = 1f;
        // The Animator's own Update(float) is not the Update message.
        internal override bool ReceivesUpdates => false;

        /// <summary>Stand-in: adds a state of the controller's base layer (the first added is the default state).</summary>
        public void AddState(string name, float length)
            => states.Add(new State { name = name, hash = StringToHash(name), pathHash = StringToHash("Base Layer." + name), length = length });

        // CRC-32 of the name's UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        int IndexOf(int hash) => states.FindIndex(s => s.hash == hash || s.pathHash == hash);
        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && IndexOf(stateID) >= 0;

        // Hash 0 is the current state; an infinite time keeps the current state's time, else starts at 0.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = stateNameHash == 0 ? current : IndexOf(stateNameHash);
            if (layer > 0 || index < 0 || index >= states.Count)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime)) { if (index != current) position = 0; }
            else position = normalizedTime * states[index].length;
            current = index;
        }

        public void Update(float deltaTime) => Advance(deltaTime * speed);

        void Advance(double dt) { if (states.Count > 0) position = Math.Max(0, position + dt); }

        internal override void EngineFrame() { if (enabled) Advance(Time.deltaTime * speed); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex != 0 || states.Count == 0) return default;
            State s = states[current];
            return new AnimatorStateInfo
            {
                m_NormalizedTime = s.length > 0 ? (float)(position / s.length) : 0f,
            };
        }
    }
}
