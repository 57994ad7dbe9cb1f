/*
 * Holds a grow-speed factor for staff intelligence and the enums for building type, look, size,
 * zone and slot state. With the factor of 0.01, staff with 30 intelligence add 0.3.
 */
namespace GameConstants
{
    public static class BuildingConstants
    {
        /// <summary>
        /// Grow speed added per point of staff intelligence.
        /// </summary>
        public const float GrowBonusPerStaffIntelligence = 0.01f;

        /// <summary>
        /// Unknown is set to -1 so that None keeps the zero default; casting 0 gives None, not
        /// Unknown.
        /// </summary>
        public enum BuildingType
        {
            Unknown = -1,
            None,
            Sell,
            Manufacture,
            Warehouse,
            Jail,
            Hospital,
            RadioStation,
            ResearchAndDevelopment,
            Factory,
            Training
        }

        public enum BuildingLook
        {
            None,
            Outside,
            Inside
        }

        public enum BuildingSize
        {
            None,
            Small,
            Medium,
            High
        }

        public enum BuildingZone
        {
            None,
            Residential,
            Commercial,
            Industrial
        }

        public enum BuildingSlotState
        {
            None,
            Lock,
            Unlock,
            Open
        }
    }
}
