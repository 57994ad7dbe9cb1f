/// <summary>
/// The "AndAuto" names are what a grow house sets; they share the values the delivery overlay
/// and alerts read.
/// </summary>
public enum WeedContainerDeliveryTypes
{
    Disable,
    DontDelivering,
    GrowhouseToWarehouse,
    GrowhouseToSellhouse,
    WarehouseToConveyor,
    ConveyorToSellhouse,
    DestinationStorageIsNotReady,
    DeliveryIsPause,
    GrowhouseToWarehouseAndAuto = GrowhouseToWarehouse,
    GrowhouseToShopAndAuto = GrowhouseToSellhouse
}
