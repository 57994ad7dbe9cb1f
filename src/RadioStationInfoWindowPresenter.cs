/*
 * Fills a building info window with the building's name, its corporation and its staff slots, and
 * passes slot clicks on as a notification. Show subscribes to each slot button's click, and Hide
 * removes those handlers and drops the building, so the two calls must be paired. UpdateBuiding
 * marks the slots up to the building's cell count as open and the rest as unlockable and empty. It
 * then places the staff and clears the selection. A click posts the slot index under
 * "HandleStaffWindowOpen" and toggles that slot's selection.
 */
using System.Collections;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class RadioStationInfoWindowPresenter : UIDataViewPresenter
{
	[SerializeField]
	private Text _nameLabel;

	[SerializeField]
	private Text _organizationNameLabel;

	[SerializeField]
	private UIProgressBarPresenter _footfallProgressBar;

	[SerializeField]
	private UIProgressBarPresenter _suspiciousnessProgressBar;

	[SerializeField]
	private BuildingInfoStaffButtonPresenter[] _staffSlots;

	[SerializeField]
	private UIButtonPresenter _playButton;

	private BuildingPresenter _building;

	private BuildingLevelItemPresenter _highlightedPresenter;

	public override void Init()
	{
		base.Init();
	}

	public override void Show()
	{
		base.Show();
		for (int i = 0; i < _staffSlots.Length; i++)
		{
			_staffSlots[i].Show();
			_staffSlots[i].Command().Clicked += OnStaffClicked;
		}
	}

	public override void Hide()
	{
		base.Hide();
		for (int i = 0; i < _staffSlots.Length; i++)
		{
			_staffSlots[i].Command().Clicked -= OnStaffClicked;
			_staffSlots[i].Hide();
		}
		_building = null;
	}

	public void SetOrganizationName(string organizationName)
	{
		_organizationNameLabel.text = organizationName;
	}

	public void UpdateBuiding(BuildingPresenter building)
	{
		_building = building;
		_nameLabel.text = building.DisplayName;
		_organizationNameLabel.text = building.Corporation;
		_footfallProgressBar.SetProgress(0.1f);
		_suspiciousnessProgressBar.SetProgress(0.1f);
		// Both bounds are checked because the building may have more cells than there are slot
		// buttons.
		for (int i = 0; i < _building.MaxCellsCount && i < _staffSlots.Length; i++)
		{
			_staffSlots[i].SetState(GameConstants.BuildingConstants.BuildingSlotState.Open);
		}
		// Starts at the cell count: with 3 cells and 5 buttons, buttons 3 and 4 are emptied, and
		// if cells outnumber buttons the loop does nothing.
		for (int j = building.MaxCellsCount; j < _staffSlots.Length; j++)
		{
			_staffSlots[j].SetStaff(null);
			_staffSlots[j].SetState(GameConstants.BuildingConstants.BuildingSlotState.Unlock);
		}
		UpdateStaffList();
		DeselectAllButtons();
	}

	private void UpdateStaffList()
	{
		for (int i = 0; i < _building.MaxCellsCount && i < _staffSlots.Length; i++)
		{
			_staffSlots[i].SetStaff(null);
		}
		int slotIndex = 0;
		// Staff fill slots in list order; a null entry leaves its slot empty but still uses up an
		// index, and the loop stops once slots or cells run out.
		foreach (IEmployee item in _building.Controller.Staff)
		{
			if (slotIndex < _staffSlots.Length && slotIndex < _building.MaxCellsCount)
			{
				if (item != null)
				{
					HumanPresenter staffPresenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.FindPresenter(item.Human);
					_staffSlots[slotIndex].SetStaff(staffPresenter);
				}
			}
			else
			{
				break;
			}
			slotIndex++;
		}
		// A slot that stays selected after its staff is gone is deselected, so no empty slot stays
		// highlighted.
		for (int j = 0; j < _building.MaxCellsCount && j < _staffSlots.Length; j++)
		{
			if (_staffSlots[j].IsSelected && _staffSlots[j].AssignedStaff == null)
			{
				_staffSlots[j].SetSelected(false);
			}
		}
	}

	private void OnStaffClicked(ViewPresenter button)
	{
		BuildingInfoStaffButtonPresenter pressedStaffButton = button as BuildingInfoStaffButtonPresenter;
		// Other slots are cleared first while the pressed one keeps its state, so the toggle below
		// can read whether it was already selected.
		DeselectAllButtons(pressedStaffButton);
		Hashtable hashtable = new Hashtable();
		int staffSlot = GetStaffSlot(pressedStaffButton);
		hashtable.Add("StaffSlotKey", staffSlot);
		Notification notification = new Notification(this, hashtable);
		NotificationCenter.Instance.PostNotification("HandleStaffWindowOpen", notification);
		// A second click on a selected slot deselects it, and a slot without staff is never
		// selected.
		if (!pressedStaffButton.IsSelected && pressedStaffButton.GetStaff() != null)
		{
			pressedStaffButton.SetSelected(true);
		}
		else
		{
			pressedStaffButton.SetSelected(false);
		}
	}

	private void DeselectAllButtons(BuildingInfoStaffButtonPresenter exceptStaff = null)
	{
		for (int i = 0; i < _staffSlots.Length; i++)
		{
			if (exceptStaff == null || exceptStaff != _staffSlots[i])
			{
				_staffSlots[i].SetSelected(false);
			}
		}
	}

	private int GetStaffSlot(BuildingInfoStaffButtonPresenter button)
	{
		for (int i = 0; i < _staffSlots.Length; i++)
		{
			if (_staffSlots[i].Equals(button))
			{
				return i;
			}
		}
		Debug.LogWarning("Cann't find slot for Button: " + button.gameObject.name);
		// -1 marks a button that is not one of this window's slots, and that value is still posted
		// as the slot index.
		return -1;
	}

	private void DeactivateViews()
	{
		DeselectAllButtons();
	}
}
