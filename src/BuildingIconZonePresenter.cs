/*
 * Sets the zone icon's sprite from the building's zone, using one of three assigned sprites.
 */
using static GameConstants.BuildingConstants;
using UnityEngine;
using UnityEngine.UI;

public class BuildingIconZonePresenter : UIPanelPresenter
{
	[SerializeField] private Sprite _spriteIndustrial;
	[SerializeField] private Sprite _spriteResidential;
	[SerializeField] private Sprite _spriteCommercial;
	
	[SerializeField] private Image _iconZone;

	public void SetBuildingZone(BuildingZone buildingZone)
	{
		// None leaves the current sprite as it is rather than clearing it.
		if (buildingZone == BuildingZone.None)
		{
			return;
		}
		
		_iconZone.sprite = GetSpriteForZone(buildingZone);
	}

	private Sprite GetSpriteForZone(BuildingZone buildingZone)
	{
		switch (buildingZone)
		{
			case BuildingZone.Industrial:
				return _spriteIndustrial;
			case BuildingZone.Residential:
				return _spriteResidential;
			case BuildingZone.Commercial:
				return _spriteCommercial;
			// Any other unlisted zone returns null, which clears the image's sprite, because
			// SetBuildingZone filters out only None.
			default:
				return null;
		}
	}
}
