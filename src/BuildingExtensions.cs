using UnityEngine;

static public class BuildingExtensions
{
    /// <summary>
    /// True only while the building shows its inside look.
    /// </summary>
    public static bool IsInsideState(this IBuildingController building)
    {
        return building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside;
    }
}
