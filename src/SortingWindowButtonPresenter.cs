/*
 * Shows the sorting button icon for a conveyor sorting type by pairing each enum value with the
 * sprite at the same position in _sortingIcon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortingWindowButtonPresenter : ViewPresenter
{
	[SerializeField] 
	private Sprite[] _sortingIcon;

	[SerializeField] 
	private Image _buttonSprite;

	/// <summary>
	/// Holds the values in the order Enum.GetValues returns them, and that order fixes which icon
	/// index each type uses.
	/// </summary>
	private readonly ConveyorSortingType[] _sortingTypes =
		(ConveyorSortingType[]) System.Enum.GetValues(typeof(ConveyorSortingType));

	public void SetButtonSpriteBySortingType(ConveyorSortingType type)
	{
		var time = GetSpriteBySortingType(type);
		if (time != null)
		{
			_buttonSprite.sprite = time;
		}
	}
	
	/// <summary>
	/// Returns null when the array is unassigned or too short; SetButtonSpriteBySortingType then
	/// keeps the current sprite.
	/// </summary>
	private Sprite GetSpriteBySortingType(ConveyorSortingType type) 
	{
		for (var i = 0; i < _sortingTypes.Length; i++) 
		{
			if (_sortingTypes[i] == type && _sortingIcon != null && i < _sortingIcon.Length) 
			{
				return _sortingIcon[i];
			}
		}

		return null;
	}
}
