/*
 * A plant strain together with the quantity asked for it.
 */
using PlantsModels;

public interface IDemandContext
{
    PlantStrain Strain { get; }
    int Quantity { get; }
}
