/*
 * Remove panel for building staff slots. It attaches beside a slot that has staff, reparented to
 * the slot's parent. A click raises OnStaffRemoveEvent with the staff and the slot.
 */
using System;
using UnityEngine;

public class BuildingInfoStaffRemovePanelPresenter : BaseUseRemovePanelPresenter
{
	#region Events

	public event Action<HumanPresenter, BuildingInfoStaffButtonPresenter> OnStaffRemoveEvent;

	#endregion


	#region Fields


	private BuildingInfoStaffButtonPresenter _linkedSlot;

	#endregion

	#region Properties

	#endregion

	#region Methods

	public override void Hide()
	{
		base.Hide();
		_linkedSlot = null;
	}

	public void AttachToBuildingInfoStaffButtonPresenter(BuildingInfoStaffButtonPresenter slotPresenter)
	{
		// For a slot without staff, the panel is left as it was.
		if (slotPresenter.GetStaff() == null)
			return;

		_linkedSlot = slotPresenter;
		_rectTransform.transform.SetParent(slotPresenter.transform.parent);
		AttachToRectTransform(slotPresenter.GetComponent<RectTransform>());
		Show();
	}

	protected override void OnButtonClicked(ViewPresenter button)
	{
		// The staff is read from the slot at click time, not when the panel was attached.
		if (OnStaffRemoveEvent != null)
			OnStaffRemoveEvent(_linkedSlot.GetStaff(), _linkedSlot);
	}

	#endregion
}
