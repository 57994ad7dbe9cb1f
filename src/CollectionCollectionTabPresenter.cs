/*
 * Manages a collection tab with four subtabs (specials, items, outfits, equipment), each chosen by
 * its own toggle and each reporting whether it has something new. Init must run before use. It
 * initializes the subtabs, gathers their IsBadgeShow properties into a list, subscribes to their
 * changes and to the toggles, and sets the badge once. Turning a toggle on writes the matching
 * value into CurrentTab. A CurrentTab change, or a call to UpdateState, refreshes the chosen
 * subtab and turns its toggle on. The single new badge image is shown while any subtab's flag is
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollectionCollectionTabPresenter : UIDataViewPresenter
{
	[SerializeField]
	private CelebrityCollectionWindowPresenter _celebritySubtab;

	[SerializeField]
	private CollectionItemsPresenter _itemsSubtab;

	[SerializeField]
	private CollectionItemsPresenter _outfitSubtab;

	[SerializeField]
	private CollectionItemsPresenter _equipmentSubtab;

	[SerializeField]
	private Toggle _specialsTabToggle;

	[SerializeField]
	private Toggle _itemsTabToggle;

	[SerializeField]
	private Toggle _outfitsTabToggle;

	[SerializeField]
	private Toggle _equipmentTabToggle;

	[SerializeField]
	private Image _newBadgeImage;

	/// <summary>
	/// Selected subtab. The toggle handlers and outside code write it through CurrentTab, and
	/// CurrentTab_ValueChanged reads it.
	/// </summary>
	private readonly Property<GameConstants.UI.CollectionWindow.CollectionTabType> _currentTab = new Property<GameConstants.UI.CollectionWindow.CollectionTabType>();

	/// <summary>
	/// Badge flags of the four subtabs, filled once in Init. UpdateBadgeShow reads all of them on
	/// each change.
	/// </summary>
	private readonly List<IReadOnlyProperty<bool>> _showBadgeList = new List<IReadOnlyProperty<bool>>();

	public Property<GameConstants.UI.CollectionWindow.CollectionTabType> CurrentTab => _currentTab;

	public override void Init()
	{
		_celebritySubtab.Init();
		_itemsSubtab.Init();
		_outfitSubtab.Init();
		_equipmentSubtab.Init();
		// The list is filled before any handler is attached and before UpdateBadgeShow runs, so
		// the first evaluation already sees all four flags.
		_showBadgeList.Add(_itemsSubtab.IsBadgeShow);
		_showBadgeList.Add(_outfitSubtab.IsBadgeShow);
		_showBadgeList.Add(_equipmentSubtab.IsBadgeShow);
		_showBadgeList.Add(_celebritySubtab.IsBadgeShow);
		_itemsSubtab.IsBadgeShow.ValueChanged += BadgeShowValueChanged;
		_outfitSubtab.IsBadgeShow.ValueChanged += BadgeShowValueChanged;
		_equipmentSubtab.IsBadgeShow.ValueChanged += BadgeShowValueChanged;
		_celebritySubtab.IsBadgeShow.ValueChanged += BadgeShowValueChanged;
		_specialsTabToggle.onValueChanged.AddListener(SpecialsToggle_ValueChanged);
		_itemsTabToggle.onValueChanged.AddListener(ItemsToggle_ValueChanged);
		_outfitsTabToggle.onValueChanged.AddListener(OutfitsToggle_ValueChanged);
		_equipmentTabToggle.onValueChanged.AddListener(EquipmentToggle_ValueChanged);
		// Sets the badge from the current flag values instead of waiting for the first change
		// event.
		UpdateBadgeShow();
		// Attached at the end of Init, after every subtab and toggle has been set up.
		_currentTab.ValueChanged += CurrentTab_ValueChanged;
	}

	public void UpdateState()
	{
		// Re-applies the stored tab without changing it, which refreshes that subtab and turns its
		// toggle on. CollectionWindowPresenter calls this when the collection tab is chosen.
		CurrentTab_ValueChanged(CurrentTab.Value);
	}

	private void SpecialsToggle_ValueChanged(bool value)
	{
		// Only a toggle turning on selects a tab. The off event of the toggle being left is
		// ignored.
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.CollectionTabType.Specials, broadcast: false);
		}
	}

	private void ItemsToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.CollectionTabType.Items, broadcast: false);
		}
	}

	private void OutfitsToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.CollectionTabType.Outfits, broadcast: false);
		}
	}

	private void EquipmentToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.CollectionTabType.Equipment, broadcast: false);
		}
	}

	private void CurrentTab_ValueChanged(GameConstants.UI.CollectionWindow.CollectionTabType type)
	{
		// Values outside the four cases have no effect. For example, Outfits refreshes
		// _outfitSubtab with false and sets _outfitsTabToggle.isOn.
		switch (type)
		{
		case GameConstants.UI.CollectionWindow.CollectionTabType.Specials:
			_celebritySubtab.UpdateState(false);
			_specialsTabToggle.isOn = true;
			break;
		case GameConstants.UI.CollectionWindow.CollectionTabType.Items:
			_itemsSubtab.UpdateState(false);
			_itemsTabToggle.isOn = true;
			break;
		case GameConstants.UI.CollectionWindow.CollectionTabType.Outfits:
			_outfitSubtab.UpdateState(false);
			_outfitsTabToggle.isOn = true;
			break;
		case GameConstants.UI.CollectionWindow.CollectionTabType.Equipment:
			_equipmentSubtab.UpdateState(false);
			_equipmentTabToggle.isOn = true;
			break;
		}
	}

	public void ShowNewBadge()
	{
		_newBadgeImage.gameObject.SetActive(value: true);
	}

	public void HideNewBadge()
	{
		_newBadgeImage.gameObject.SetActive(value: false);
	}

	private void BadgeShowValueChanged(bool value)
	{
		UpdateBadgeShow();
	}

	private void UpdateBadgeShow()
	{
		// Any returns false only when every one of the four flags is false. A single true flag,
		// such as outfits, keeps the badge visible.
		if (_showBadgeList.Any((IReadOnlyProperty<bool> show) => show.Value))
		{
			ShowNewBadge();
		}
		else
		{
			HideNewBadge();
		}
	}
}
