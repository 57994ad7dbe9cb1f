/// <summary>
/// Four building kinds, numbered 0 to 3 in the listed order.
/// </summary>
public enum WeedContainerBuildingTypes
{
    Growhouse,
    Sellhouse,
    WarehouseBoard,
    WarehouseConveyor
}
