namespace GameConstants
{
    public static class Plant
    {
        /// <summary>
        /// In growing order: the last one is the final state.
        /// </summary>
        public enum GrowthStates
        {
            Seedling,
            Vegetation,
            Flowering,
            Ripe
        }
    }
}
