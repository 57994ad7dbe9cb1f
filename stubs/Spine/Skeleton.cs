// Stand-in for the Spine runtime: a skeleton's slots and skin, held as state; nothing is posed or drawn.
namespace Spine
{
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
            Slots = new ExposedList<Slot>();
            foreach (var slotData in data.slots.Items)
            {
                Slots.Add(new Slot(slotData));
            }
        }

        public SkeletonData Data { get; }

        public ExposedList<Slot> Slots { get; }

        public Skin Skin { get; private set; }

        public Slot FindSlot(string slotName)
        {
            return Slots.Find(s => s.Data.Name == slotName);
        }

        public void SetSkin(string skinName)
        {
            // Any name gives a new Skin here, whereas Spine throws for a skin name not in the
            // data.
            Skin = new Skin(skinName);
        }

        /// <summary>
        /// The body is empty here, whereas Spine resets the bones and slots.
        /// </summary>
        public void SetToSetupPose()
        {
        }
    }

    public class Slot
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public Attachment Attachment;

        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name)
        {
        }
    }

    public class Event
    {
    }
}
