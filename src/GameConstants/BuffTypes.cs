/*
 * Buff kinds: Item_ ones add stats, grow speed or sale bonus; Building_ ones are building bonuses.
 */
namespace GameConstants
{
    public enum BuffTypes
    {
        Item_AddStrength,
        Item_AddSpeed,
        Item_AddIntelligence,
        Item_AddCharisma,
        Item_GrowSpeedBuff,
        Item_SaleBonus,
        Building_CharismaBonus,
        Building_SuccesfulBonus
    }
}
