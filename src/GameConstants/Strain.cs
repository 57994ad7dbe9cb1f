namespace GameConstants
{
    public static class Strain
    {
        /// <summary>
        /// Chance, from 0 to 1, that a harvest drops a seed.
        /// </summary>
        public const float SeedHarvestDropPercent = 0.25f;
    }
}
