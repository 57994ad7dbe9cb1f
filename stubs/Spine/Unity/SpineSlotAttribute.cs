// Stand-in for spine-unity: the inspector marker for slot-name fields.
using System;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpineSlotAttribute : Attribute
    {
        public SpineSlotAttribute(string dataField = "", string startsWith = "", bool containsBoundingBoxes = false)
        {
        }
    }
}
