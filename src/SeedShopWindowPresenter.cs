/*
 * Seed shop window that lists every strain in the user's planting model. OnUpdateState sizes the
 * scroll view to the strain count so it can add or remove tiles. It then binds strain i to tile i
 * and shows unlocked strains over the total. Clicks on unlocked strains post
 * HandleSeedInfoShouldBeOpenedNotification with the strain. Level changes mark the window changed
 * and rebind the tiles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using UnityEngine;

public class SeedShopWindowPresenter : UIDataViewPresenter
{
	[SerializeField] private UILabelPresenter _counters;
	[SerializeField] private List<SeedItemPresenter> _seedItemPresenters;
	[SerializeField] private CustomUiScrollView _customUiScrollView;
	[SerializeField] private ItemCollectionElementSpriteHelper _spriteHelper;
	/// <summary>
	/// Cached by OnUpdateState. UpdateWindowDataInfo walks this many tiles, so the tile list must
	/// hold at least this many.
	/// </summary>
	private int _seedInShopCount;
	private int _unlockSeedCount;
	private IReadonlyList<PlantsModels.PlantStrain> _plantsStrains;

	public override void Init()
	{
		_plantsStrains = Game.Controller.User.Planting.Strains;
		// Subscribed here and removed in DeInit, so the two calls must pair.
		Game.Controller.User.Experience.LevelChanged += UserExperience_LevelChanged;
		SubscribeButtons();
	}

	public void DeInit()
	{
		UnSubscribeButtons();
		Game.Controller.User.Experience.LevelChanged -= UserExperience_LevelChanged;
	}

	protected override void OnUpdateState()
	{
		_seedInShopCount = _plantsStrains.Count;
		UpdateScrollItems(_seedInShopCount);
		UpdateWindowDataInfo();
	}

	private void UserExperience_LevelChanged(int obj)
	{
		// Rebinds the tiles at once so that unlocks from the new level show.
		SetChanged();
		UpdateWindowDataInfo();
	}

	public void SubscribeButtons()
	{
		for (int i = 0; i < _seedItemPresenters.Count; i++)
		{
			_seedItemPresenters[i].Command().Clicked += OnClick;
		}
	}

	public void UnSubscribeButtons()
	{
		for (int i = 0; i < _seedItemPresenters.Count; i++)
		{
			_seedItemPresenters[i].Command().Clicked -= OnClick;
		}
	}

	private void OnClick(ViewPresenter button)
	{
		PlantsModels.PlantStrain plant = ((SeedItemPresenter) button).PlantStrainInfo;
		// Clicks on locked strains are ignored.
		if (plant.IsLocked.Value)
		{
			return;
		}

		var obj = new Hashtable();
		var notification = new NotificationScripts.Notification(plant, obj);
		NotificationScripts.NotificationCenter.Instance.PostNotification(
			"HandleSeedInfoShouldBeOpenedNotification",
			notification);
	}

	private void UpdateWindowDataInfo()
	{
		_unlockSeedCount = 0;

		for (int i = 0; i < _seedInShopCount; i++)
		{
			if (!_plantsStrains[i].IsLocked.Value)
			{
				_unlockSeedCount++;
			}

			_seedItemPresenters[i].gameObject.SetActive(true);
			_seedItemPresenters[i].SetPlantStrainInfo(_plantsStrains[i], _spriteHelper);
		}

		// For example, 4 unlocked out of 10 strains gives "4/10".
		_counters.SetText(string.Format("{0}/{1}",_unlockSeedCount, _seedInShopCount));
	}

	#region CustomUIScroll methods

	private void OnAddScrollItem(GameObject addedGO)
	{
		SeedItemPresenter container = addedGO.GetComponent<SeedItemPresenter>();
		if (container != null)
		{
			// Removing before adding keeps an element reported twice from getting two handlers.
			container.Command().Clicked -= OnClick;
			container.Command().Clicked += OnClick;
			_seedItemPresenters.Add(container);
		}
	}

	private void OnRemoveScrollItem(GameObject removedGO)
	{
		var container = removedGO.GetComponent<SeedItemPresenter>();
		if (container != null)
		{
			container.Command().Clicked -= OnClick;
			_seedItemPresenters.Remove(container);
		}
	}

	/// <summary>
	/// A null list or scroll view is recovered here. The scroll view is searched for in the
	/// children, including inactive ones.
	/// </summary>
	public void UpdateScrollItems(int itemsCount)
	{
		if (_seedItemPresenters == null)
		{
			_seedItemPresenters = new List<SeedItemPresenter>();
		}

		if (_customUiScrollView == null)
		{
			_customUiScrollView = gameObject.GetComponentInChildren<CustomUiScrollView>(true);
		}

		_customUiScrollView.SetElementCount(itemsCount);
		_customUiScrollView.CreateAllElements(true, OnAddScrollItem, OnRemoveScrollItem);
	}

	public void UpdateItemPrice(string strainName)
	{
		// Every tile bound to a strain with that name updates its price.
		foreach (var plantInfo in _seedItemPresenters)
		{
			if (plantInfo.PlantStrainInfo.StrainName == strainName)
			{
				plantInfo.UpdatePrice();
			}
		}
	}

	#endregion
}
