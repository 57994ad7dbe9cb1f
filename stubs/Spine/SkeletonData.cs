// Stand-in for the Spine runtime: skeleton data. No skeleton files are read, so it holds the slots and skins put in it, and takes any animation name asked for as a clip of zero length.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
        public readonly ExposedList<Skin> skins = new ExposedList<Skin>();
        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        public SlotData FindSlot(string slotName)
        {
            return slots.Find(s => s.Name == slotName);
        }

        public Animation FindAnimation(string animationName)
        {
            Animation animation;
            if (!_animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, 0f);
                _animations.Add(animationName, animation);
            }
            return animation;
        }
    }

    public class SlotData
    {
        public SlotData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Skin
    {
        public readonly string name;

        public Skin(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
