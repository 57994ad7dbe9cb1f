/*
 * Message payload about buying a plant strain. The constructor's state argument becomes IsCanBuy,
 * hasAnyGood becomes HasAnyGoods, and the strain is kept as given.
 */
using UnityEngine;


public class CantBuyDesiredWeedMessage : Core.Messaging.MessageBase
{
    public CantBuyDesiredWeedMessage(bool state, bool hasAnyGood, PlantsModels.PlantStrain strain)
    {
        IsCanBuy = state;
        HasAnyGoods = hasAnyGood;
        Strain = strain;
    }


    public bool IsCanBuy { get; set; }
    public bool HasAnyGoods { get; set; }
    public PlantsModels.PlantStrain Strain { get; set; }
}
