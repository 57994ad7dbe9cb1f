/*
 * Shows one building staff slot: the assigned person's avatar, or empty-slot images when the slot
 * is vacant, on a background tinted by slot state and selection. SetState records the state that
 * SetSelected checks later, and SetStaff stores the person that GetStaff and AssignedStaff return.
 */
using static GameConstants.BuildingConstants;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoStaffButtonPresenter : UIButtonPresenter
{
	[SerializeField] private Image _humanImg;
	[SerializeField] private Image _humanBgImg;
	
	[SerializeField] private Image _emptySlotImg;
	[SerializeField] private Image _emptySlotPlusImg;
	
	[SerializeField] private Color _openColor;
	[SerializeField] private Color _lockColor;
	[SerializeField] private Color _selectedColor;
	
	
	public bool IsSelected { get; private set; }
	
	public HumanPresenter AssignedStaff => _assignedStaff;

	private BuildingSlotState _state;
	private HumanPresenter _assignedStaff;
	
	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClicked);
	}

	public void SetState(BuildingSlotState buildingSlotState)
	{
		_state = buildingSlotState;
		
		switch (buildingSlotState)
		{
			// None and Open both use the open color. Only Lock and Unlock hide the empty-slot
			// images, and no state shows them again.
			case BuildingSlotState.None:
				_humanBgImg.color = _openColor;
				break;
			case BuildingSlotState.Lock:
			case BuildingSlotState.Unlock:
				_humanBgImg.color = _lockColor;
				_emptySlotImg.enabled = false;
				// The plus image is optional and may be left unassigned.
				if (_emptySlotPlusImg != null)
				{
					_emptySlotPlusImg.enabled = false;
				}
				break;
			case BuildingSlotState.Open:
				_humanBgImg.color = _openColor;
				break;
		}
	}

	public HumanPresenter GetStaff()
	{
		return _assignedStaff;
	}

	public void SetStaff(HumanPresenter human)
	{
		_assignedStaff = human;
		if (human != null)
		{
			Sprite humanAvatar;
			// Celebrities show their initial full-size avatar instead of the current one.
			if (human.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
			{
				humanAvatar = human.FullSizeInitialAvatarSprite;
			}
			else
			{
				humanAvatar = human.FullSizeAvatarSprite;
			}
			
			_humanImg.enabled = true;
			_humanImg.sprite = humanAvatar;
			_emptySlotImg.enabled = false;
			if (_emptySlotPlusImg != null)
			{
				_emptySlotPlusImg.enabled = false;
			}
		}
		else
		{
			_humanImg.enabled = false;
			_emptySlotImg.enabled = true;
			if (_emptySlotPlusImg != null)
			{
				_emptySlotPlusImg.enabled = true;
			}
		}
	}

	public void SetSelected(bool isSelected)
	{
		IsSelected = isSelected;
		
		// Only the Open state shows selection, so None gets the lock color here even though
		// SetState gave it the open color.
		if(_state == BuildingSlotState.Open)
		{
			if(isSelected)
			{
				_humanBgImg.color = _selectedColor;
				
			}
			else
			{
				_humanBgImg.color = _openColor;
			}
		}
		else
		{
			_humanBgImg.color = _lockColor;
		}
	}
}
