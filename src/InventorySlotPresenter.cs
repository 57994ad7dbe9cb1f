/*
 * Wraps a slot button for the inventory grid, forwarding item storage, avatar and selection calls
 * to it and exposing its click command. Each frame it also reports how far the slot moved, for
 * listeners that follow its position.
 */
using System;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlotPresenter : ViewPresenter
{
	[SerializeField]
	private InventorySlotButtonPresenter _slotButton;
    public event Action<Vector3> OnTransformChangedEvent;

    public Item Item
	{
		get { return _slotButton.Item; }
	}

    public bool IsSlotEmpty
	{
        get { return _slotButton.Item == null; }
	}

    public InventorySlotButtonPresenter SlotButton
    {
        get { return _slotButton; }
    }

    private Vector3 _previousPos;

    public void SetAvatar(GameObject avatar)
	{
		_slotButton.SetAvatar(avatar);
	}

	public void StoreItem(Item item)
	{
		_slotButton.SetItem(item);
	}

	public void SetButtonSelected(bool value)
	{
	    _slotButton.SetSelected(value);
	}

    public void UpdateSelectionWithButton(InventorySlotButtonPresenter button)
    {
        // Highlights this slot only when the given button is its own, so calling this on every
        // slot leaves only the matching one highlighted.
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

    private void Update() {
        // Movement is checked only while someone listens. hasChanged is reset after each report so
        // the same move isn't sent twice, and the first delta is measured from the zero vector.
        if (OnTransformChangedEvent != null && ViewBounds.hasChanged) {
            ViewBounds.hasChanged = false;
            var delta = ViewBounds.position - _previousPos;
            OnTransformChangedEvent(delta);
            _previousPos = ViewBounds.position;
        }
    }
}
