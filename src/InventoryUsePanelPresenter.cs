/*
 * Use panel for inventory slots. It attaches in world space beside a slot that holds an item. A
 * click raises OnItemUseEvent with the slot's button, but only while a slot is linked.
 */
using System;
using UnityEngine;

public class InventoryUsePanelPresenter : BaseUseRemovePanelPresenter
{
	#region Events

	public event Action<IItemContainer> OnItemUseEvent;

	#endregion

	#region Fields

	private InventorySlotPresenter _linkedSlot;

	#endregion

	#region Properties

	public bool IsVisible
	{
		get { return _linkedSlot != null; }
	}

	#endregion

	#region Methods

	public override void Hide()
	{
		base.Hide();
		_linkedSlot = null;
	}

	/// <summary>
	/// Hide(false) hides the panel but keeps the slot, so IsVisible stays true and clicks still
	/// raise the event.
	/// </summary>
	public void Hide(bool removeSlot)
	{
		base.Hide();
		if (removeSlot)
			_linkedSlot = null;
	}

	public void AttachToInventorySlotPresenter(InventorySlotPresenter inventorySlotPresenter)
	{
		if (inventorySlotPresenter.Item == null)
		{
			return;
		}

		_linkedSlot = inventorySlotPresenter;
		// World-space placement uses the 3D offset, so the panel and slot can have different
		// parents.
		AttachToRectTransform(inventorySlotPresenter.GetComponent<RectTransform>(), true);
		Show();
	}

	protected override void OnButtonClicked(ViewPresenter button)
	{
		if (_linkedSlot == null)
			return;
		
		if (OnItemUseEvent != null)
			OnItemUseEvent(_linkedSlot.SlotButton);
	}
	#endregion
}
