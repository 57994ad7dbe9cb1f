/*
 * Kinds of reward a dead-drop card can carry; None is zero.
 */
namespace DeadDrop.Static
{
    public enum DeadDropCardBonusType
    {
        None,
        CharacterItem,
        CharacterOutfit,
        BuildingEquipment,
        StrainSeed,
        Celebrity,
        SoftCurrency
    }
}
