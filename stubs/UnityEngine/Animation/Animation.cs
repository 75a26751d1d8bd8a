// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and the Animator (engine code that cannot run here):
// nothing is posed; a state plays for its clip's length on the scaled clock, by its speed and wrap mode.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

        public bool legacy { get; set; }

        public WrapMode wrapMode { get; set; }

        // From 0 to the last key of its curves.
        public float length
        {
            get { return curves.Values.Select(c => c.length > 0 ? c[c.length - 1].time : 0f).DefaultIfEmpty(0f).Max(); }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + type.Name + "|" + propertyName;
            if (curve == null)
                curves.Remove(key);
            else
                curves[key] = curve;
        }
    }

    public sealed class AnimationState
    {
        float t, stamp, stopAt = float.PositiveInfinity, speedInternal = 1f;
        bool on;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; private set; }

        public AnimationClip clip { get; private set; }

        public int layer { get; set; }

        public float weight { get; set; }

        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public bool enabled
        {
            get
            {
                Advance(Time.time);
                return on;
            }
            set
            {
                Advance(Time.time);
                if (value && !on)
                    stamp = Time.time;
                on = value;
                stopAt = float.PositiveInfinity;
            }
        }

        public float speed
        {
            get { return speedInternal; }
            set
            {
                Advance(Time.time);
                speedInternal = value;
            }
        }

        public float time
        {
            get
            {
                Advance(Time.time);
                return t;
            }
            set
            {
                Advance(Time.time);
                t = value;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        WrapMode Mode
        {
            get { return wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Once; }
        }

        // The scaled time at which this state stops by itself, or infinity.
        internal float EndTime
        {
            get
            {
                if (!on)
                    return float.NegativeInfinity;
                WrapMode mode = Mode;
                float end = stopAt;
                if ((mode == WrapMode.Once || mode == WrapMode.Default) && speedInternal > 0f)
                    end = Mathf.Min(end, stamp + Mathf.Max(0f, length - t) / speedInternal);
                return end;
            }
        }

        internal void Start(float at)
        {
            on = true;
            t = 0f;
            stamp = at;
            stopAt = float.PositiveInfinity;
        }

        internal void Stop()
        {
            on = false;
            t = 0f;
            stopAt = float.PositiveInfinity;
        }

        internal void FadeOut(float fadeLength)
        {
            Advance(Time.time);
            if (on)
                stopAt = Mathf.Min(stopAt, Time.time + fadeLength);
        }

        // A clip that plays once stops at its end and rewinds; ClampForever holds the last frame.
        internal void Advance(float now)
        {
            if (!on || now <= stamp)
                return;
            if (now >= EndTime)
            {
                Stop();
                return;
            }
            t += (now - stamp) * speedInternal;
            stamp = now;
            if (Mode == WrapMode.ClampForever)
                t = Mathf.Clamp(t, 0f, length);
        }
    }

    public sealed class Animation : Behaviour
    {
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> names = new List<string>();
        [NonSerialized] Dictionary<string, AnimationState> states;
        [NonSerialized] AnimationState queued;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < clips.Count; i++)
                        states[names[i]] = new AnimationState(names[i], clips[i]);
                }
                return states;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                // Unlike Unity, no state moves on its own each frame; every read through this
                // indexer advances the states up to Time.time.
                Update();
                States.TryGetValue(name, out AnimationState s);
                return s;
            }
        }

        public bool isPlaying
        {
            get { return States.Values.Any(s => s.enabled); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(clip);
            names.Add(newName);
            States[newName] = new AnimationState(newName, clip);
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        // Stops the other states of the same layer; a state already playing goes on.
        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null)
                return false;
            foreach (AnimationState other in States.Values)
                if (other != s && other.layer == s.layer)
                    other.Stop();
            s.enabled = true;
            s.weight = 1f;
            return true;
        }

        /// <summary>
        /// Unlike Unity, weights are not blended: the target jumps to weight 1 at once, and the
        /// other states in its layer play on at full weight until fadeLength has passed, then stop.
        /// </summary>
        public void CrossFade(string name, float fadeLength)
        {
            AnimationState s = this[name];
            if (s == null)
                return;
            foreach (AnimationState other in States.Values)
                if (other != s && other.layer == s.layer)
                    other.FadeOut(fadeLength);
            s.enabled = true;
            s.weight = 1f;
        }

        // Starts once every other state has stopped.
        public void PlayQueued(string name)
        {
            AnimationState s = this[name];
            if (s == null)
                return;
            // Only one queued state is kept, so a second call replaces the first; Unity queues a
            // separate copy of the state for each call and returns it.
            queued = s;
            Update();
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null)
                s.time = 0f;
        }

        public void Stop()
        {
            queued = null;
            foreach (AnimationState s in States.Values)
                s.Stop();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s == null)
                return;
            if (queued == s)
                queued = null;
            s.Stop();
        }

        void Update()
        {
            float now = Time.time;
            if (queued != null)
            {
                float end = States.Values.Where(s => s != queued).Select(s => s.EndTime).DefaultIfEmpty(float.NegativeInfinity).Max();
                if (end <= now)
                {
                    AnimationState q = queued;
                    queued = null;
                    foreach (AnimationState s in States.Values)
                        s.Advance(now);
                    q.Start(float.IsNegativeInfinity(end) ? now : end);
                    q.weight = 1f;
                }
            }
            foreach (AnimationState s in States.Values)
                s.Advance(now);
        }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, bool> triggers = new Dictionary<string, bool>();

        /// <summary>
        /// Triggers are only stored here; unlike Unity, no transition ever consumes them, and
        /// GetBool reads this same store, so a set trigger reads as true.
        /// </summary>
        public void SetTrigger(string name)
        {
            triggers[name] = true;
        }

        public void ResetTrigger(string name)
        {
            triggers[name] = false;
        }

        public bool GetBool(string name)
        {
            return triggers.TryGetValue(name, out bool v) && v;
        }
    }
}
