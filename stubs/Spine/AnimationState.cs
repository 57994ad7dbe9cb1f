// Stand-in for the Spine runtime: tracks of named animations; time advances on Update, and a track's End fires when it is cleared, replaced, or reaches the end of a non-looping clip.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        private readonly SkeletonData _data;

        public AnimationState(SkeletonData data)
        {
            _data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            var entry = new TrackEntry(_data.FindAnimation(animationName), loop);
            var previous = _tracks[trackIndex];
            _tracks[trackIndex] = entry;
            if (previous != null)
            {
                previous.RaiseEnd(this, trackIndex);
            }
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            var entry = GetCurrent(trackIndex);
            if (entry != null)
            {
                _tracks[trackIndex] = null;
                entry.RaiseEnd(this, trackIndex);
            }
        }

        /// <summary>
        /// Spine's TimeScale, queue and Complete event are missing here, and stub clips have zero
        /// length, so a non-looping track ends on its first Update.
        /// </summary>
        public void Update(float delta)
        {
            for (var i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null)
                {
                    continue;
                }
                entry.LastTime = entry.Time;
                entry.Time += delta;
                if (!entry.Loop && entry.Time >= entry.EndTime)
                {
                    ClearTrack(i);
                }
            }
        }
    }

    public class TrackEntry
    {
        public event Action<AnimationState, int> End;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; }

        public bool Loop { get; }

        public float Time { get; set; }

        public float LastTime { get; internal set; }

        public float EndTime
        {
            get { return Animation.Duration; }
        }

        internal void RaiseEnd(AnimationState state, int trackIndex)
        {
            End?.Invoke(state, trackIndex);
        }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; set; }

        /// <summary>
        /// The body is empty here, whereas Spine's Apply poses the skeleton from the timelines and
        /// adds fired events to the list.
        /// </summary>
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events)
        {
        }
    }
}
