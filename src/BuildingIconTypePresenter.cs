/*
 * Shows a building's type as one sprite on a single image, chosen from seven sprites assigned in
 * the inspector. SetBuildingType maps the type through GetSpriteForType and assigns the result
 * with no early exit.
 */
using static GameConstants.BuildingConstants;
using UnityEngine;
using UnityEngine.UI;

public class BuildingIconTypePresenter : UIPanelPresenter
{
	[SerializeField] private Sprite _spriteManufacture;
	[SerializeField] private Sprite _spriteStore;
	[SerializeField] private Sprite _spriteWarehouse;
	[SerializeField] private Sprite _spriteResearchAndDevelopment;
	[SerializeField] private Sprite _spriteFactory;
	[SerializeField] private Sprite _spriteTraining;
	[SerializeField] private Sprite _spriteOther;
	
	[SerializeField] private Image _iconType;

	public void SetBuildingType(BuildingType buildingType)
	{
		_iconType.sprite = GetSpriteForType(buildingType);
	}

	private Sprite GetSpriteForType(BuildingType buildingType)
	{
		switch (buildingType)
		{
			case BuildingType.Manufacture:
				return _spriteManufacture;
			// The Sell type is shown with the store sprite.
			case BuildingType.Sell:
				return _spriteStore;
			case BuildingType.Warehouse:
				return _spriteWarehouse;
			case BuildingType.ResearchAndDevelopment:
				return _spriteResearchAndDevelopment;
			case BuildingType.Factory:
				return _spriteFactory;
			case BuildingType.Training:
				return _spriteTraining;
			// Every type not listed above falls back to the generic sprite, so a listed or
			// unlisted type never leaves the image without a sprite unless that field is
			// unassigned.
			default:
				return _spriteOther;
		}
	}
}
