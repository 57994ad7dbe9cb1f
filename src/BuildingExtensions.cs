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

    /// <summary>
    /// The building's view in the city. Null when there is no city view.
    /// </summary>
    public static BuildingPresenter GetPresenter(this IBuildingController building)
    {
        return ViewController.Exists && ViewController.Instance.CityPresenter != null
            ? ViewController.Instance.CityPresenter.GetBuildingForID(building.Id)
            : null;
    }
}
