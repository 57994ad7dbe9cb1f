/// <summary>
/// Named kinds of camera animation, with None as the default value.
/// </summary>
public enum CameraAnimationType
{
    None,
    ShowOutsideBuilding,
    ShowInsideBuilding,
    CenterOnHuman,
    CenterOnBuilding
}
