/*
 * Kinds of inventory items; None is first, so it is the enum's default value.
 */
namespace InventorySystem.Models
{
    public enum ItemCategories
    {
        None,
        HandItem,
        Outfit,
        BuildingEquipment
    }
}
