// Stand-in for spine-unity: the component holding a skeleton built from its data asset; nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized]
        private Skeleton _skeleton;

        [field: NonSerialized]
        public event Action<SkeletonRenderer> OnReset;

        /// <summary>
        /// Here the skeleton is built on first read, not when the component awakes as in
        /// spine-unity, where it is null until then.
        /// </summary>
        public Skeleton skeleton
        {
            get
            {
                if (_skeleton == null)
                {
                    Reset();
                }
                return _skeleton;
            }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        public virtual void Reset()
        {
            _skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
            if (!string.IsNullOrEmpty(initialSkinName))
            {
                _skeleton.SetSkin(initialSkinName);
            }
            OnReset?.Invoke(this);
        }

        public virtual void LateUpdate()
        {
        }
    }
}
