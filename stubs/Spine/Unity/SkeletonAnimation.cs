// Stand-in for spine-unity: a skeleton component with an animation state advanced each frame by the engine's Update.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized]
        private AnimationState _state;

        public AnimationState state
        {
            get
            {
                if (_state == null)
                {
                    _state = new AnimationState(skeleton.Data);
                }
                return _state;
            }
        }

        public void Update(float deltaTime)
        {
            state.Update(deltaTime);
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }
    }
}
