/*
 * Effects a strain can ease; None gives a subtitle of rarity alone.
 */
namespace PlantsModels
{
    public enum CureEffects
    {
        None,
        Pain,
        Stress,
        Insomnia,
        Nausea,
        Appetite
    }
}
