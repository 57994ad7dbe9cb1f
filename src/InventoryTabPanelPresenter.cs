/*
 * Drives three category tabs backed by toggles and raises OnActiveTabTypeChanged with the chosen
 * category. Init turns every toggle off, Show attaches the toggle listeners and Hide removes them,
 * so Show and Hide should alternate to avoid duplicate listeners. Selecting a tab, either in code
 * through SwitchTab or by the user turning a toggle on, ends in SetActiveTab.
 */
using System;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class InventoryTabPanelPresenter : UIDataViewPresenter
{
	public event Action<ItemCategories> OnActiveTabTypeChanged;

	private ItemCategories _activeTabType;

	[SerializeField]
	private Toggle _itemsTabToggle;
	[SerializeField]
	private Toggle _outfitsTabToggle;
	[SerializeField]
	private Toggle _equipmentTabToggle;

	public override void Init()
	{
		base.Init();

		_itemsTabToggle.isOn = false;
		_outfitsTabToggle.isOn = false;
		_equipmentTabToggle.isOn = false;
	}

	public override void Show()
	{
		_itemsTabToggle.onValueChanged.AddListener(OnItemsTabToggleValueChanged);
		_outfitsTabToggle.onValueChanged.AddListener(OnOutfitsTabToggleValueChanged);
		_equipmentTabToggle.onValueChanged.AddListener(OnEquipmentTabToggleValueChanged);
	}

	public override void Hide()
	{
		_itemsTabToggle.onValueChanged.RemoveListener(OnItemsTabToggleValueChanged);
		_outfitsTabToggle.onValueChanged.RemoveListener(OnOutfitsTabToggleValueChanged);
		_equipmentTabToggle.onValueChanged.RemoveListener(OnEquipmentTabToggleValueChanged);
	}

	public void SwitchTab(ItemCategories type)
	{
		switch(type)
		{
		case ItemCategories.HandItem:
			_itemsTabToggle.isOn = true;
			break;
		case ItemCategories.Outfit:
			_outfitsTabToggle.isOn = true;
			break;
		case ItemCategories.BuildingEquipment:
			_equipmentTabToggle.isOn = true;
			break;
        }
		// Runs for every category, including one with no tab, which changes no toggle but is still
		// stored and announced.
		SetActiveTab(type);
	}

	private void OnItemsTabToggleValueChanged(bool value)
	{
		// Toggles turning off are ignored, so only the toggle being switched on selects a tab.
		if(value)
		{
			SwitchTab(ItemCategories.HandItem);
		}
	}

	private void OnOutfitsTabToggleValueChanged(bool value)
	{
		if(value)
		{
			SwitchTab(ItemCategories.Outfit);
		}
	}

	private void OnEquipmentTabToggleValueChanged(bool value)
	{
		if(value)
		{
			SwitchTab(ItemCategories.BuildingEquipment);
		}
	}

	private void SetActiveTab(ItemCategories type)
	{
		_activeTabType = type;
		if(OnActiveTabTypeChanged != null)
		{
			OnActiveTabTypeChanged(_activeTabType);
		}
	}
}
