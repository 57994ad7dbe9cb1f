// Stand-in for the Unity engine: Animator, its controller asset and the clips' events. Nothing is animated and no
// state machine runs (SetTrigger changes nothing): an Animator with a controller plays the controller's first clip (its
// default state) from when it is enabled on an active object, and sends each event of the clip, at its time, to the
// object's scripts by name (with the event's int parameter to a method that takes one), as Unity sends animation
// events; disabling the Animator or its object stops the clip, and enabling it again plays it from the start. A
// controller is made from its clips (Unity's editor makes the asset).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly List<Animator> _animated = new List<Animator>();
        private static AnimatorRunner _runner;

        private RuntimeAnimatorController _controller;
        private float _time = -1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                if (!_animated.Contains(this))
                {
                    _animated.Add(this);
                }
                if (!_runner)
                {
                    var runnerObject = new GameObject("~Animators");
                    Object.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<AnimatorRunner>();
                }
            }
        }

        public void SetTrigger(string name)
        {
        }

        internal static void Tick(float deltaTime)
        {
            _animated.RemoveAll(a => !a);
            foreach (Animator animator in _animated.ToArray())
            {
                animator.Play(deltaTime);
            }
        }

        private bool Playing => isActiveAndEnabled && _gameObject._inScene && _controller != null && _controller.animationClips.Length > 0;

        private void Play(float deltaTime)
        {
            if (!Playing)
            {
                _time = -1f;
                return;
            }
            float from = _time;
            _time = from < 0f ? 0f : from + deltaTime;
            foreach (AnimationEvent e in _controller.animationClips[0]._events.ToArray())
            {
                if (e.time > from && e.time <= _time && Playing)
                {
                    Send(e);
                }
            }
        }

        private void Send(AnimationEvent e)
        {
            bool received = false;
            foreach (Component c in _gameObject._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb)
                {
                    MethodInfo withInt = Messages.Find(mb.GetType(), e.functionName, typeof(int));
                    MethodInfo method = withInt ?? Messages.Find(mb.GetType(), e.functionName);
                    if (method != null)
                    {
                        received = true;
                        EngineLoop.Call(mb, method, withInt != null ? new object[] { e.intParameter } : new object[0]);
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("'" + _gameObject.name + "' AnimationEvent '" + e.functionName + "' has no receiver!");
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] _clips;

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            _clips = clips;
        }

        public AnimationClip[] animationClips => _clips;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }

        public int intParameter { get; set; }

        public float time { get; set; }
    }

    internal sealed class AnimatorRunner : MonoBehaviour
    {
        private void Update()
        {
            Animator.Tick(Time.deltaTime);
        }
    }
}
