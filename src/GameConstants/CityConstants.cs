/*
 * Names the map location as the city's outside look.
 */
namespace GameConstants
{
    public static class CityConstants
    {
        public static class CityLook
        {
            public const LocationStates Outside = LocationStates.Map;
        }
    }
}
