/*
 * Drives a trash-bin button. Removable objects report selection over the global message bus, and
 * the presenter keeps them in a list, enabling the button while the list is non-empty. A click
 * removes the most recently selected object, and an object dropped on the zone whose owner is
 * removable is removed directly. Zone, city look, bus and click subscriptions are made on enable
 * and dropped on disable. A city look change clears the selection.
 */
using Core.Messaging;
using System;
using System.Collections.Generic;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class BinPresenter : ViewPresenter, IHandleMessage<SelectRamovableObjectMessage>
{
	[SerializeField]
	private UIButtonPresenter _buttonPresenter;

	[SerializeField]
	private Sprite _activeSprite;

	[SerializeField]
	private Sprite _desaebleSprite;

	private DragAndDropZone _dragAndDropZone;

	private Image _image;

	private UnityEngine.Object _selectedObject;

	/// <summary>
	/// Ordered by selection, and the click acts on the last entry.
	/// </summary>
	private readonly List<IRemovableObject> _selectedCleaners = new List<IRemovableObject>();


	private void Awake()
	{
		_dragAndDropZone = GetComponent<DragAndDropZone>();
		_dragAndDropZone.DropRectBound = ViewBounds;

		_image = GetComponent<Image>();

		if (!_buttonPresenter)
		{
			_buttonPresenter = GetComponent<UIButtonPresenter>();
		}
	}

	private void OnEnable()
	{
		// Unsubscribing first keeps the zone and look handlers from being attached twice.
		UnsubscribeOnZoneEvents();
		SubscribeOnZoneEvents();

		Messaging.GlobalMessageBus.Subscribe<SelectRamovableObjectMessage>(this);

		SetButtonActive(false);

		_buttonPresenter.Command().Clicked += OnClicked;
	}

	private void OnClicked(ViewPresenter button)
	{
		if (_selectedCleaners.Count != 0)
		{
			// This handler does not take the object out of the list; only a deselect message or
			// ClearAll does.
			_selectedCleaners[_selectedCleaners.Count - 1].Remove();
		}
	}

	private void OnDisable()
	{
		UnsubscribeOnZoneEvents();

		Messaging.GlobalMessageBus.Unsubscribe<SelectRamovableObjectMessage>(this);

		_buttonPresenter.Command().Clicked -= OnClicked;
	}

	private void SubscribeOnZoneEvents()
	{
		if (_dragAndDropZone != null)
		{
			_dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandleObjectEvent;
		}

		Game.Controller.City.Look.Changed += ClearAll;
	}

	private void UnsubscribeOnZoneEvents()
	{
		if (_dragAndDropZone != null)
		{
			_dragAndDropZone.OnZoneHandledObjectEvent -= HandleOnZoneHandleObjectEvent;
		}

		if (Game.Controller != null)
		{
			Game.Controller.City.Look.Changed -= ClearAll;
		}
	}

	private void SetButtonActive(bool isActive)
	{
		_image.sprite = isActive ? _activeSprite : _desaebleSprite;
		_buttonPresenter.IsInteractive.Set(isActive);
	}

	private void ClearAll()
	{
		SetButtonActive(false);
		_selectedCleaners.Clear();
	}

	public  void Handle(object sender, SelectRamovableObjectMessage message)
	{
		// Selecting always enables the button and appends to the list. A deselect for an object
		// not in the list is ignored and leaves the button as it is.
		if (message.Selected)
		{
			SetButtonActive(true);

			// A repeated select adds a second entry, and one deselect removes only one of them.
			_selectedCleaners.Add(message.Cleaner);
		}
		else
			if (_selectedCleaners.Contains(message.Cleaner))
		{
			_selectedCleaners.Remove(message.Cleaner);
			
			if (_selectedCleaners.Count == 0)
			{
				SetButtonActive(false);
			}
		}
	}

	private void HandleOnZoneHandleObjectEvent(DragObjectController obj)
	{
		var removableObject = obj.ObjectOwner as IRemovableObject;
		if (removableObject != null)
		{
			removableObject.Remove();
		}
	}
}
