namespace GameConstants
{
    public static class InAppPurchase
    {
        /// <summary>
        /// Seconds to wait for a store callback.
        /// </summary>
        public const float CallbackTimeout = 30f;
        public const float CallbackTimeoutSmall = 10f;
    }
}
