namespace GameConstants
{
    /// <summary>
    /// Item assignments are stored as the int values: zero is Undefined.
    /// </summary>
    public static class Items
    {
        public enum Assignment
        {
            Undefined = 0,
            Building = 1,
            Human = 2
        }

        public enum HumanAssignment
        {
            Undefined = 0,
            Clothes = 1,
            HandItems = 2
        }

        public enum BuildingAssignment
        {
            Undefined = 0
        }
    }
}
