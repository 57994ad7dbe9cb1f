/*
 * Extension methods that let a PlantStrain fetch or drop its sprites by forwarding to the
 * PlantStrainSpriteFactory singleton.
 */
using PlantsModels;
using UnityEngine;

public static class PlantStrainExtensions
{
	public static Sprite GetBudSprite(this PlantStrain strain)
	{
		// BudId indexes the factory's bud array directly; an id outside it throws
		// IndexOutOfRangeException.
		return PlantStrainSpriteFactory.Buds[strain.BudId];
	}

	public static Sprite GetStrainIcon(this PlantStrain strain)
	{
		return PlantStrainSpriteFactory.FecthStrainSprite(strain);
	}

	public static Sprite GetRipeStrainIcon(this PlantStrain strain)
	{
		// Always asks for the Ripe growth state, which may come from a configured alternative icon
		// or from a render.
		return PlantStrainSpriteFactory.FetchPlantState(strain, GameConstants.Plant.GrowthStates.Ripe);
	}

	public static Sprite GetLeafSprite(this PlantStrain strain)
	{
		return PlantStrainSpriteFactory.FetchLeafSprite(strain);
	}

    public static void ResetTextures(this PlantStrain strain)
    {
        PlantStrainSpriteFactory.ResetSprites(strain);
    }
}
