// Stand-in for the game engine's animation (UnityEngine): Animator records the state it plays;
// a scene declares each clip's length and what its keyframes set (an animation event's or
// curve's part), applied once the clip has run that far, and the state it goes to after;
// behaviours attached to a state get OnStateUpdate each frame. Legacy Animation as called.
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float _length;

        public float length { get { return _length; } }
    }

    public class StateMachineBehaviour
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// A clip a scene declares: its length, whether it loops, and the fields its keyframes set.
    /// </summary>
    internal class AnimClip
    {
        public string Name;
        public float Length;
        public bool Loop;
        public string Next;
        public readonly List<AnimKey> Keys = new List<AnimKey>();
        public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

        /// <summary>
        /// At the given time the clip sets the field of the named script on its object.
        /// </summary>
        public AnimClip Sets(float time, string component, string field, object value)
        {
            Keys.Add(new AnimKey { Time = time, Component = component, Field = field, Value = value });
            return this;
        }

        /// <summary>
        /// At the given time the clip turns the object at that path under its own on or off (an
        /// active curve).
        /// </summary>
        public AnimClip Activates(float time, string path, bool active)
        {
            Keys.Add(new AnimKey { Time = time, Path = path, Value = active });
            return this;
        }

        /// <summary>
        /// The state's transition once a clip that does not loop has run.
        /// </summary>
        public AnimClip Then(string next)
        {
            Next = next;
            return this;
        }

        public AnimClip With(StateMachineBehaviour behaviour)
        {
            Behaviours.Add(behaviour);
            return this;
        }
    }

    internal class AnimKey
    {
        public float Time;
        public string Path;
        public string Component;
        public string Field;
        public object Value;
    }

    public class Animator : Behaviour
    {
        [SerializeField] internal List<AnimClip> _clips = new List<AnimClip>();
        [SerializeField] internal string _defaultState;
        internal string _state;
        internal float _time;

        internal AnimClip Clip(string name, float length, bool loop = false)
        {
            AnimClip clip = new AnimClip { Name = name, Length = length, Loop = loop };
            _clips.Add(clip);
            return clip;
        }

        AnimClip Find(string name)
        {
            foreach (AnimClip c in _clips)
            {
                if (c.Name == name) return c;
            }
            return null;
        }

        void Awake()
        {
            if (_defaultState != null) Play(_defaultState);
        }

        /// <summary>
        /// The state already playing goes on (looping, or not yet at its end) rather than restart.
        /// </summary>
        public void Play(string stateName)
        {
            AnimClip playing = stateName == _state ? Find(_state) : null;
            if (playing != null && (playing.Loop || _time < playing.Length)) return;
            _state = stateName;
            _time = 0;
            Apply(-1, 0);
        }

        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimClip clip = _state == null ? null : Find(_state);
            AnimatorStateInfo info = new AnimatorStateInfo();
            info._length = clip == null ? 1f : clip.Length;
            return info;
        }

        void Update()
        {
            if (_state == null) return;
            string state = _state;
            float before = _time;
            _time += Time.deltaTime;
            Apply(before, _time);
            AnimClip clip = Find(_state);
            if (state != _state || clip == null) return;
            if (!clip.Loop && clip.Next != null && _time >= clip.Length)
            {
                Play(clip.Next);
                return;
            }
            foreach (StateMachineBehaviour b in clip.Behaviours.ToArray())
            {
                b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            }
        }

        /// <summary>
        /// Applies the keys passed between the two times; a looping clip wraps around.
        /// </summary>
        void Apply(float from, float to)
        {
            AnimClip clip = Find(_state);
            if (clip == null) return;
            if (clip.Loop && clip.Length > 0 && to >= clip.Length)
            {
                ApplyKeys(clip, from, clip.Length);
                _time = to - clip.Length;
                ApplyKeys(clip, -1, _time);
                return;
            }
            ApplyKeys(clip, from, to);
        }

        void ApplyKeys(AnimClip clip, float from, float to)
        {
            foreach (AnimKey key in clip.Keys)
            {
                if (key.Time > from && key.Time <= to) SetKey(key);
            }
        }

        void SetKey(AnimKey key)
        {
            if (key.Path != null)
            {
                Transform t = transform.Find(key.Path);
                if (t != null) t.gameObject.SetActive((bool)key.Value);
                return;
            }
            foreach (Component c in gameObject._components)
            {
                if (c.GetType().Name != key.Component) continue;
                FieldInfo f = c.GetType().GetField(key.Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(c, key.Value);
            }
        }
    }

    public class Animation : Behaviour
    {
        public void Play() { }

        public void Stop() { }
    }
}
