/*
 * Highlights one of three size icons (small, medium, high) in the color of the building's zone and
 * leaves the other two in the default color. SetBuildingSize resets all three icons, gets the zone
 * color from GetColorForZone, then tints only the icon that matches the size.
 */
using static GameConstants.BuildingConstants;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

public class BuildingIconSizePresenter : UIPanelPresenter
{
	[SerializeField] private Color _colorIndustrial;
	[SerializeField] private Color _colorResidential;
	[SerializeField] private Color _colorCommercial;
	[SerializeField] private Color _colorDefault;
	
	[SerializeField] private Image _iconSmall;
	[SerializeField] private Image _iconMedium;
	[SerializeField] private Image _iconHigh;
	
	
	public void SetBuildingSize(BuildingSize buildingSize, BuildingZone buildingZone)
	{
		// A None size returns before the reset, so the icons keep the colors left by the previous
		// call.
		if (buildingSize == BuildingSize.None)
		{
			return;
		}

		_iconSmall.color = _colorDefault;
		_iconMedium.color = _colorDefault;
		_iconHigh.color = _colorDefault;
		
		var activeColor = GetColorForZone(buildingZone);

		switch (buildingSize)
		{
			case BuildingSize.Small:
				_iconSmall.color = activeColor;
				break;
			case BuildingSize.Medium:
				_iconMedium.color = activeColor;
				break;
			case BuildingSize.High:
				_iconHigh.color = activeColor;
				break;
		}
	}

	private Color GetColorForZone(BuildingZone buildingZone)
	{
		switch (buildingZone)
		{
			case BuildingZone.Industrial:
				return _colorIndustrial;
			case BuildingZone.Residential:
				return _colorResidential;
			case BuildingZone.Commercial:
				return _colorCommercial;
			// Any zone without its own color, such as None, gets the default color, so the
			// matching icon looks the same as the other two.
			default:
				return _colorDefault;
		}
	}
}
