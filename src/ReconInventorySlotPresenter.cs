/*
 * Wraps a recon inventory slot button and passes item storage, selection and click subscriptions
 * on to it. Each frame it also reports any movement of its view bounds to listeners.
 */
using System;
using UnityEngine;

public class ReconInventorySlotPresenter : ViewPresenter
{
	[SerializeField]
	private ReconInventorySlotButtonPresenter _slotButton;

	private Vector3 _previousPos = default(Vector3);

	public GameRolesBehaviourSystem.ReconBag.ItemContainer Item => _slotButton.Item;

	public bool IsSlotEmpty => _slotButton.Item == null;

	public ReconInventorySlotButtonPresenter SlotButton => _slotButton;

	public event Action<Vector3> OnTransformChangedEvent;

	public void StoreItem(GameRolesBehaviourSystem.ReconBag.ItemContainer item)
	{
		_slotButton.SetItem(item);
	}

	public void SetButtonSelected(bool value)
	{
		_slotButton.SetSelected(value);
	}

	public void UpdateSelectionWithButton(InventorySlotButtonPresenter button)
	{
		// Compared by reference, so only the slot whose own button was passed ends up selected.
		_slotButton.SetSelected(button == _slotButton);
	}

	public void SubscribeOnSlotClick(UIButtonCommand.OnClickedHandler handler)
	{
		_slotButton.Command().Clicked += handler;
	}

	public void UnsubscribeOnSlotClick(UIButtonCommand.OnClickedHandler handler)
	{
		_slotButton.Command().Clicked -= handler;
	}

	private void Update()
	{
		// Runs only with a listener. _previousPos starts at zero, so the first delta equals the
		// full position; a move from (4,0,0) to (10,0,0) sends (6,0,0).
		if (this.OnTransformChangedEvent != null && base.ViewBounds.hasChanged)
		{
			base.ViewBounds.hasChanged = false;
			Vector3 value = base.ViewBounds.position - _previousPos;
			this.OnTransformChangedEvent(value);
			_previousPos = base.ViewBounds.position;
		}
	}
}
