namespace GameConstants
{
    /// <summary>
    /// Where a waypoint node of the scene lies: on the street, in an outside waiting zone or inside
    /// a building.
    /// </summary>
    public enum WaypointType
    {
        None,
        Street,
        Outside,
        Inside
    }
}
