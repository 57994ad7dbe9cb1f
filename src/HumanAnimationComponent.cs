/*
 * Plays Spine skeleton animations for a human, one track per running animation, and keeps them in
 * step with the human's facing. Each request finds or creates an AnimationInfo for the type and
 * wraps it in an AnimationState. That state picks a "_front" or "_back" clip, starts it on the
 * next free track and plays the type's particles. When the presenter's orientation changes, the
 * component flips the skeleton's x scale and rotates the particle root. It then restarts each
 * running state at its previous time under the new clip name. A state's Finished event removes it
 * from the running list, and some types hide the hand item while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

public class HumanAnimationComponent : BehaviourPresenter<HumanPresenter>, ISpineOptimizable
{
    /// <summary>
    /// Serialized pairing of an animation type with the particle systems played and stopped
    /// alongside it.
    /// </summary>
    [Serializable]
    public class AnimationInfo
    {
        [SerializeField]
        private GameConstants.Human.AnimationType _type;
        [SerializeField]
        private ParticleSystem[] _particles;

        public AnimationInfo(GameConstants.Human.AnimationType type, ParticleSystem[] particles)
        {
            _type = type;
            _particles = particles;
        }

        public GameConstants.Human.AnimationType Type
        {
            get { return _type; }
        }

        public ParticleSystem[] Particles
        {
            get { return _particles; }
        }
    }

    /// <summary>
    /// Wraps one animation on one Spine track; it resolves its clip name from type and orientation
    /// and owns starting, stopping and restarting that track.
    /// </summary>
    public class AnimationState : IDisposable
    {
        public event Action<AnimationState> Finished;

        private string _currentAnimationName;
        private const string BackAnimationPostfix = "_back";
        private const string FrontAnimationPostfix = "_front";
        private const string DefaultAnimationName = "idle";

        private SkeletonAnimation _target;

        public AnimationState(SkeletonAnimation target, int trackIndex, AnimationInfo info, HumanUtilities.Orientation orientation,
            bool loop)
        {
            _target = target;
            TrackIndex = trackIndex;
            _orientation = orientation;
            Info = info;
            Loop = loop;

            // The clip name must be resolved here because Start reads it and runs without
            // resolving it again.
            UpdateAnimationName();
        }

        public AnimationInfo Info { get; private set; }

        public bool Loop { get; private set; }

        public int TrackIndex { get; private set; }

        public bool Running
        {
            get { return _track != null; }
        }

        /// <summary>
        /// Static scratch list shared by every state, used only because Apply needs an event list;
        /// Stop empties it straight after each use.
        /// </summary>
        private static readonly ExposedList<Event> _spineEvents = new ExposedList<Event>();
        private Spine.TrackEntry _track;
        private HumanUtilities.Orientation _orientation;

        public HumanUtilities.Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                // An unchanged orientation returns early so the running track is not cut and
                // restarted.
                if (_orientation == value)
                {
                    return;
                }

                _orientation = value;
                UpdateOrientation();
            }
        }

        public void Start(float timeShift = 0)
        {
            _track = _target.state.SetAnimation(TrackIndex, _currentAnimationName, Loop);
            // A non-zero shift lets an orientation restart continue mid-clip instead of jumping
            // back to the start.
            _track.Time = timeShift;
            _track.End += OnComplete;

            StartParticles();
        }

        public void Stop()
        {
            if (_track != null)
            {
                // Unsubscribing before the track is cleared keeps ClearTrack from reaching
                // OnComplete, so a manual stop never raises Finished.
                _track.End -= OnComplete;
                // Poses the skeleton at the clip's end time, then Update(0f) refreshes it without
                // advancing time, so the clip's final pose remains after the track is cleared;
                // events collected on the way are thrown away.
                _track.Animation.Apply(_target.Skeleton, _track.LastTime, _track.EndTime, false, _spineEvents);
                _spineEvents.Clear(true);
                _target.Update(0f);
                _target.state.ClearTrack(TrackIndex);
                _track = null;
            }

            StopParticles();
        }

        public void Dispose()
        {
            Stop();
        }

        private void UpdateOrientation()
        {
            // The time must be read before Stop nulls the track; with no track the restart begins
            // at zero.
            var prevTime = _track != null ? _track.Time : 0f;
            Stop();
            UpdateAnimationName();
            Start(prevTime);
        }

        private void UpdateAnimationName()
        {
            // Example: if AsString gives "walk" and the orientation is Back, the name is
            // "walk_back"; if the skeleton has no such clip, an error is logged and "idle_back" is
            // used.
            var postFix = _orientation.Back ? BackAnimationPostfix : FrontAnimationPostfix;
            _currentAnimationName = AnimationTypeExtensions.AsString(Info.Type) + postFix;
            if (_target.Skeleton.Data.FindAnimation(_currentAnimationName) == null)
            {
                Logger.Error.Log(this, "Could not find animation name = " + _currentAnimationName);
                _currentAnimationName = DefaultAnimationName + postFix;
            }
        }

        /// <summary>
        /// Handler for the track entry's End event; it stops the state and then notifies listeners,
        /// which for the component is StopAnimation.
        /// </summary>
        private void OnComplete(Spine.AnimationState state, int tIndex)
        {
            StopParticles();
            Stop();

            if (Finished != null)
            {
                Finished(this);
            }
        }

        private void StartParticles()
        {
            foreach (var particle in Info.Particles)
            {
                // Unity's bool check skips entries that are null or already destroyed.
                if (!particle)
                {
                    continue;
                }

                // The GameObject is activated first because a particle system on an inactive
                // object does not play.
                particle.gameObject.SetActive(true);
                particle.Play(true);
            }
        }

        private void StopParticles()
        {
            foreach (var particle in Info.Particles)
            {
                if (!particle)
                {
                    continue;
                }

                // Stop(true) also stops child systems; the GameObject is left active.
                particle.Stop(true);
            }
        }

        public override string ToString()
        {
            return string.Format("[AnimationState: Type={0}, Loop={1}, TrackIndex={2}, Running={3}, Orientation={4}]",
                Info.Type, Loop, TrackIndex, Running, Orientation);
        }
    }

    [SerializeField]
    private List<AnimationInfo> _animations;
    [SerializeField]
    private SkeletonAnimation _target;
    [SerializeField]
    private Transform _particlesRootTransform;

    /// <summary>
    /// Running states in start order; PlayAnimation empties it, so a played animation starts again
    /// on track 0.
    /// </summary>
    private readonly List<AnimationState> _runningAnimations = new List<AnimationState>();

    private HumanPresenter _human;

    bool ISpineOptimizable.Enabled
    {
        get { return AnimationEnabled; }
        set { AnimationEnabled = value; }
    }

    public bool AnimationEnabled
    {
        get
        {
            // Reports false when no skeleton is assigned; the setter then does nothing.
            return _target && _target.enabled;
        }
        set
        {
            if (_target)
            {
                _target.enabled = value;
            }
        }
    }

    private HumanUtilities.Orientation CurrentOrientation
    {
        // Before Init has set the presenter, LeftFront is used as the default facing.
        get { return _human == null ? HumanUtilities.Orientation.LeftFront : _human.Orientation.Value; }
    }

    protected void Awake()
    {
        if (!_target)
        {
            // Falls back to the first SkeletonAnimation in the children when none is set in the
            // inspector.
            _target = GetComponentInChildren<SkeletonAnimation>();
        }
    }

    public override void Init(HumanPresenter controller)
    {
        _human = controller;
        _human.Orientation.Changed += UpdateOrientation;
        // Applied once right away so scale and particle root match the facing before any change
        // event.
        UpdateOrientation();
    }

    protected void OnDestroy()
    {
        if (_human != null)
        {
            _human.Orientation.Changed -= UpdateOrientation;
        }
    }

    /// <summary>
    /// An existing state with the same type and loop flag is returned untouched; otherwise every
    /// running animation is stopped and this one starts alone.
    /// </summary>
    public AnimationState PlayAnimation(GameConstants.Human.AnimationType anim, bool loop = true)
    {
        var runningAnimation = GetRunningAnimation(anim, loop);
        if (runningAnimation != null)
        {
            return runningAnimation;
        }

        StopAllAnimations();
        return AddAnimation(anim, loop);
    }

    /// <summary>
    /// Layers an animation on top of those running. It reuses a state that matches both type and
    /// loop, so a looping and a one-shot copy of one type can run together.
    /// </summary>
    public AnimationState AddAnimation(GameConstants.Human.AnimationType anim, bool loop = true)
    {
        var runningAnimation = GetRunningAnimation(anim, loop);
        if (runningAnimation != null)
        {
            return runningAnimation;
        }

        // An unknown type gets an info with no particles, and it is added to the list so later
        // lookups reuse it.
        var info = _animations.Find(a => a.Type == anim);
        if(info == null)
        {
            info = new AnimationInfo(anim, new ParticleSystem[] { });
            _animations.Add(info);
        }

        // Example: with tracks 0 and 2 running, the new state gets track 3; with none running it
        // gets 0.
        var nextIndex = _runningAnimations.Count > 0 ? _runningAnimations.Max(s => s.TrackIndex) + 1: 0;
        var state = new AnimationState(_target, nextIndex, info, CurrentOrientation, loop);
        state.Finished += StopAnimation;
        _runningAnimations.Add(state);

        state.Start();

        // The hand item stays hidden until StopAnimation or StopAllAnimations turns it back on for
        // this type.
        if (GameConstants.Human.IsNeedHideHandItem(anim))
        {
            var suitComponent = _human.GetComponentInChildren<HumanSuitComponent>();
            suitComponent.HandItemEnabled = false;
        }

        return state;
    }

    public void StopAnimation(AnimationState state)
    {
        if (state == null)
        {
            return;
        }

        // A null state or one no longer in the list is ignored, so a second stop of the same state
        // does nothing.
        var index = _runningAnimations.IndexOf(state);
        if (index < 0)
        {
            return;
        }

        _runningAnimations.RemoveAt(index);
        state.Dispose();

        if (GameConstants.Human.IsNeedHideHandItem(state.Info.Type))
        {
            var suitComponent = _human.GetComponentInChildren<HumanSuitComponent>();
            suitComponent.HandItemEnabled = true;
        }
    }

    public void StopAllAnimations()
    {
        // Disposing does not raise Finished, because Stop unsubscribes first, so the list is not
        // changed during this loop.
        for (int i = _runningAnimations.Count - 1; i >= 0; i--)
        {
            var state = _runningAnimations[i];
            if (state != null)
            {
                state.Dispose();

                if (GameConstants.Human.IsNeedHideHandItem(state.Info.Type))
                {
                    var suitComponent = _human.GetComponentInChildren<HumanSuitComponent>();
                    suitComponent.HandItemEnabled = true;
                }
            }
        }

        _runningAnimations.Clear();
    }

    /// <summary>
    /// Returns the first state of the type whatever its loop flag, or null.
    /// </summary>
    public AnimationState GetRunningAnimation(GameConstants.Human.AnimationType anim)
    {
        for (int i = 0; i < _runningAnimations.Count; i++)
        {
            if (_runningAnimations[i].Info.Type == anim)
            {
                return _runningAnimations[i];
            }
        }

        return null;
    }

    public AnimationState GetRunningAnimation(GameConstants.Human.AnimationType anim, bool loop)
    {
        for (int i = 0; i < _runningAnimations.Count; i++)
        {
            if (_runningAnimations[i].Info.Type == anim && _runningAnimations[i].Loop == loop)
            {
                return _runningAnimations[i];
            }
        }

        return null;
    }

    public bool ContainsAnimation(GameConstants.Human.AnimationType anim)
    {
        return GetRunningAnimation(anim) != null;
    }

    private void UpdateOrientation()
    {
        // Example: Left and Front give x = 1 × 1 = 1; Left and back give −1; neither Left nor
        // Front gives (−1) × (−1) = 1. Only x changes; y and z keep their values.
        var sign = CurrentOrientation.Front ? 1 : -1;

        var scale = _target.transform.localScale;
        scale.x = CurrentOrientation.Left ? 1 : -1;
        scale.x *= sign;

        _target.transform.localScale = scale;

        for (var i = 0; i < _runningAnimations.Count; i++)
        {
            // The Orientation setter restarts each state with the new suffix, and it skips states
            // whose orientation is unchanged.
            _runningAnimations[i].Orientation = CurrentOrientation;
        }

        UpdateParticleRootTransform();

        _human.UpdateHighlightingForce();
    }

    private void UpdateParticleRootTransform()
    {
        if (!_particlesRootTransform)
        {
            return;
        }

        float y;

        var orientation = CurrentOrientation;
        if (orientation.Front)
        {
            // The y rotation is 270 for Front and Right, 0 for front otherwise, 90 for back and
            // Right, and 180 for back otherwise.
            y = orientation.Right ? 270f : 0f;
        }
        else
        {
            y = orientation.Right ? 90f : 180f;
        }

        _particlesRootTransform.localRotation = Quaternion.Euler(0f, y, 0f);
    }

    /// <summary>
    /// Editor context menu action; it logs the count and one line per state, with no newline after
    /// the last.
    /// </summary>
    [ContextMenu("Log Animations")]
    private void LogAnimations()
    {
        var builder = new StringBuilder();
        builder.Append("Running animations count = ");
        builder.AppendLine(_runningAnimations.Count.ToString());
        for (int i = 0; i < _runningAnimations.Count; i++)
        {
            if (i == _runningAnimations.Count - 1)
            {
                builder.Append(_runningAnimations[i].ToString());
            }
            else
            {
                builder.AppendLine(_runningAnimations[i].ToString());
            }
        }

        Debug.LogWarning(builder.ToString());
    }
}
