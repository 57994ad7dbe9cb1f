/*
 * Remove panel for building item slots. It attaches only to a slot that holds an item and
 * reparents itself to that slot's parent so anchored offsets match. A click raises
 * OnItemRemoveEvent with the linked slot.
 */
using System;
using UnityEngine;

public class BuildingInfoItemRemovePanelPresenter : BaseUseRemovePanelPresenter
{
	#region Events

	public event Action<IItemOwner> OnItemRemoveEvent;

	#endregion

	#region Fielsds

	private BuildingInfoItemButtonPresenter _linkedSlot;

	#endregion

	#region Properties

	public bool IsVisible
	{
		// This is true while a slot is linked, and Hide clears it.
		get { return _linkedSlot != null; }
	}

	#endregion
	
	#region Methods

	public override void Hide()
	{
		base.Hide();
		_linkedSlot = null;
	}

	public void AttachToBuildingInfoItemButtonPresenter(BuildingInfoItemButtonPresenter slotPresenter)
	{
		// For an empty slot, nothing changes: the previous link and visibility stay as they were.
		if (slotPresenter.Item == null)
		{
			return;
		}
		_linkedSlot = slotPresenter;
		_rectTransform.transform.SetParent(slotPresenter.transform.parent);
		AttachToRectTransform(slotPresenter.GetComponent<RectTransform>());
		Show();
	}

	protected override void OnButtonClicked(ViewPresenter button)
	{
		if (OnItemRemoveEvent != null)
			OnItemRemoveEvent(_linkedSlot);
	}

	#endregion
}
