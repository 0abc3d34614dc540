// Stand-in for the skeletal animation runtime (Spine, and its engine component
// SkeletonAnimation): each track keeps its animation and queue; a non-looping animation
// completes after its duration, a looping one at the end of each loop, raising Complete and
// starting the queued one. Every duration is a plain 1 s.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        /// <summary>
        /// Empty in this stub, so the pose is left as it is; in the Spine runtime it returns every
        /// bone and slot to the setup pose.
        /// </summary>
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
        public void SetBonesToSetupPose() { }
    }

    public class TrackEntry
    {
        internal string _name;
        internal bool _loop;
        internal float _delay;
        internal float _time;
        internal int _completions;

        internal float Duration { get { return 1f; } }

        public override string ToString() { return _name + (_loop ? " (loop)" : ""); }
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        readonly Dictionary<int, TrackEntry> _current = new Dictionary<int, TrackEntry>();
        readonly Dictionary<int, List<TrackEntry>> _queue = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry e = new TrackEntry { _name = animationName, _loop = loop };
            _current[trackIndex] = e;
            Queue(trackIndex).Clear();
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry e = new TrackEntry { _name = animationName, _loop = loop, _delay = delay };
            if (!_current.ContainsKey(trackIndex) || _current[trackIndex] == null) _current[trackIndex] = e;
            else Queue(trackIndex).Add(e);
            return e;
        }

        List<TrackEntry> Queue(int track)
        {
            List<TrackEntry> q;
            if (!_queue.TryGetValue(track, out q)) { q = new List<TrackEntry>(); _queue[track] = q; }
            return q;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry e;
            return _current.TryGetValue(trackIndex, out e) ? e : null;
        }

        internal IEnumerable<int> Tracks { get { return new List<int>(_current.Keys); } }

        internal void ClearTracks()
        {
            _current.Clear();
            _queue.Clear();
        }

        internal void Update(float delta)
        {
            foreach (int track in new List<int>(_current.Keys))
            {
                TrackEntry e = GetCurrent(track);
                if (e == null) continue;
                e._time += delta;
                float d = e.Duration;
                int loops = d <= 0 ? 1 : (int)(e._time / d);
                if (!e._loop && loops > 1) loops = 1;
                if (loops > e._completions)
                {
                    e._completions = loops;
                    if (Complete != null) Complete(this, track, loops);
                }
                if (GetCurrent(track) != e) continue;
                List<TrackEntry> q = Queue(track);
                if (q.Count > 0)
                {
                    TrackEntry next = q[0];
                    float startAt = next._delay <= 0 ? d + next._delay : next._delay;
                    if (e._time >= startAt)
                    {
                        q.RemoveAt(0);
                        _current[track] = next;
                    }
                }
            }
        }
    }
}

public class SkeletonAnimation : MonoBehaviour
{
    [System.NonSerialized] public Spine.Skeleton skeleton = new Spine.Skeleton();
    [System.NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
    public float timeScale = 1;

    /// <summary>
    /// This stub only clears the tracks and keeps the same state object with its Complete handlers;
    /// spine-unity's Reset builds a new skeleton and a new animation state.
    /// </summary>
    public void Reset() { state.ClearTracks(); }

    void Update() { state.Update(Time.deltaTime * timeScale); }
}
