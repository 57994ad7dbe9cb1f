/*
 * Remove panel for character item slots. It attaches beside a slot that holds an item and, on
 * click, raises OnItemRemoveEvent with that slot.
 */
using System;
using UnityEngine;

public class CharacterInfoRemovePanelPresenter : BaseUseRemovePanelPresenter
{
	#region Events

	public event System.Action<IItemOwner> OnItemRemoveEvent;

	#endregion

	#region Fields

	private CharacterItemButtonPresenter _linkedSlot;

	#endregion

	#region Methods

	public override void Hide()
	{
		base.Hide();
		_linkedSlot = null;
	}

	public void AttachToCharacterItemButtonPresenter(CharacterItemButtonPresenter slotPresenter)
	{
		if (slotPresenter.Item == null)
		{
			return;
		}

		_linkedSlot = slotPresenter;
		// Unlike the building panels, this panel is not reparented, so the anchored offset applies
		// within its current parent.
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
