// Stand-in for spine-unity: the skeleton data asset; no skeleton file is read, so its data starts empty.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized]
        private SkeletonData _data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_data == null)
            {
                _data = new SkeletonData();
            }
            return _data;
        }
    }
}
