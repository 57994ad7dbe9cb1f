/// <summary>
/// Names two building kinds to choose between: warehouses and sellhouses.
/// </summary>
public enum LinkingBuildingType
{
    Warehouses,
    Sellhouses
}
