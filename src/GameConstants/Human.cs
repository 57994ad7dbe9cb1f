namespace GameConstants
{
    public static class Human
    {
        public const int HirePricePerStat = 10;
        public const int HirePriceStep = 2;

        /// <summary>
        /// The names are the Spine clip names without the "_front"/"_back" suffix.
        /// </summary>
        public enum AnimationType
        {
            idle,
            walking,
            bying,
            selling,
            sitting,
            talking,
            typing,
            drinking
        }

        public enum States
        {
            None,
            Buy
        }

        public static readonly AnimationType[] RadioStationAnimations =
        {
            AnimationType.sitting, AnimationType.talking, AnimationType.typing, AnimationType.drinking
        };

        /// <summary>
        /// Buying and selling hand goods over, so the hand item is hidden while they play.
        /// </summary>
        public static bool IsNeedHideHandItem(AnimationType animation)
        {
            return animation == AnimationType.bying || animation == AnimationType.selling;
        }
    }
}
