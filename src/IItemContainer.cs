/// <summary>
/// Holds one inventory Item.
/// </summary>
public interface IItemContainer
{
    InventorySystem.Models.Item Item { get; }
}
