/*
 * Exposes the plant strain this object is tied to.
 */
using PlantsModels;

public interface IPlantStrainOwner
{
    PlantStrain PlantStrain { get; }
}
