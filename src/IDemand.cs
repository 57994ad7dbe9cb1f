/*
 * A demand, known only by the plant strain it asks for.
 */
using PlantsModels;

public interface IDemand
{
    PlantStrain Strain { get; }
}
