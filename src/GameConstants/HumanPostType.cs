/*
 * A short name for the None post of a human.
 */
namespace GameConstants
{
    public static class HumanPostType
    {
        public const HumanCharacteristic.Post none = HumanCharacteristic.Post.None;
    }
}
