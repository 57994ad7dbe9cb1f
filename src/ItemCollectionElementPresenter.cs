/*
 * Shows one item in a collection grid: its name, icon, buff parameters, and a frame and colors
 * based on rarity, with separate open and closed looks. Init must be called with the item and a
 * sprite helper. It fills the name, icon and parameter rows, binds to the item's IsOpen and IsNew
 * properties and hooks the click. A change in open state re-runs the sprite setup and switches
 * between the open and closed objects. Clicking an open item posts an item-info notification and
 * clears its newness, and OnDestroy detaches these handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class ItemCollectionElementPresenter : UIButtonPresenter
{
	[SerializeField]
	private UILabelPresenter _name;

	[SerializeField]
	private Image _image;

	[SerializeField]
	private Image _closedImage;

	[SerializeField]
	private Image _backImage;

	[SerializeField]
	private Image _leafPatternImage;

	[SerializeField]
	private Image _backFrame;

	[SerializeField]
	private Image _maskImage;

	[SerializeField]
	private Image _newItemImage;

	[SerializeField]
	private Image _categoryImage;

	[SerializeField]
	private GameObject _openedStateObj;

	[SerializeField]
	private GameObject _closedStateObj;

	[SerializeField]
	private ItemParameterPresenter[] _itemParameters;

	[SerializeField]
	private Image _parameterPanelImage;

	/// <summary>
	/// Set by Init. OnDestroy checks it for null to know whether handlers were attached.
	/// </summary>
	private global::InventorySystem.Models.ItemType _itemData;

	private ItemCollectionElementSpriteHelper _spriteHelper;

	public void Init(global::InventorySystem.Models.ItemType itemData, ItemCollectionElementSpriteHelper spriteHelper)
	{
		_itemData = itemData;
		_spriteHelper = spriteHelper;
		_name.SetText(_itemData.Name, false);
		_image.sprite = _itemData.Icon;
		// Hides every parameter row so rows from a previous setup do not stay visible.
		ClearParameters();
		List<GameConstants.BuffTypes> buffTypes = new List<GameConstants.BuffTypes>();
		List<float> buffValues = new List<float>();
		foreach (KeyValuePair<GameConstants.BuffTypes, float> buff in _itemData.Buffs.GetState())
		{
			buffTypes.Add(buff.Key);
			buffValues.Add(buff.Value);
		}
		// Items aimed at a human get their stats sorted into strength, intelligence, speed,
		// charisma order. Any other buffs follow after them.
		if (_itemData.Assignment.TargetType == GameConstants.Items.Assignment.Human)
		{
			GameConstants.BuffTypes[] order = new GameConstants.BuffTypes[4]
			{
				GameConstants.BuffTypes.Item_AddStrength,
				GameConstants.BuffTypes.Item_AddIntelligence,
				GameConstants.BuffTypes.Item_AddSpeed,
				GameConstants.BuffTypes.Item_AddCharisma
			};
			// nextIndex is the next slot to fill in that order. Each buff found is swapped into
			// it, and types the item lacks are skipped. Example: with buffs [Speed, Strength],
			// Strength is found at 1 and swapped to 0, giving [Strength, Speed]. Intelligence is
			// missing. Speed is then found at 1, which equals nextIndex, so no swap is made.
			int nextIndex = 0;
			for (int i = 0; i < order.Length; i++)
			{
				int foundIndex = buffTypes.IndexOf(order[i]);
				if (foundIndex >= 0)
				{
					if (foundIndex > nextIndex)
					{
						GameConstants.BuffTypes tempType = buffTypes[nextIndex];
						buffTypes[nextIndex] = buffTypes[foundIndex];
						buffTypes[foundIndex] = tempType;
						// Values are swapped together with their types so each buff keeps its own
						// amount.
						float tempValue = buffValues[nextIndex];
						buffValues[nextIndex] = buffValues[foundIndex];
						buffValues[foundIndex] = tempValue;
					}
					nextIndex++;
				}
			}
		}
		// Writes one parameter row per buff, so the item must not have more buffs than
		// _itemParameters has rows.
		for (int j = 0; j < buffTypes.Count; j++)
		{
			SetParameterData(j, spriteHelper, buffTypes[j], buffValues[j]);
		}
		_itemData.IsOpen.Bind(OnOpenStateChanged);
		_itemData.IsNew.Bind(OnNewStateChanged);
		base.Command().Clicked += OnItemClicked;
	}

	private void ClearParameters()
	{
		for (int i = 0; i < _itemParameters.Length; i++)
		{
			_itemParameters[i].gameObject.SetActive(value: false);
		}
	}

	private void OnOpenStateChanged(bool isOpen)
	{
		// Passes the inverse of IsOpen as the locked flag, so the frame and colors use the locked
		// look while the item is closed.
		SetupSpriteInfo(_spriteHelper, _itemData.Rarity, !_itemData.IsOpen.Value);
		_openedStateObj.SetActive(isOpen);
		_closedStateObj.SetActive(!isOpen);
	}

	private void OnNewStateChanged(bool isNew)
	{
		_newItemImage.gameObject.SetActive(isNew);
	}

	private void SetParameterData(int index, ItemCollectionElementSpriteHelper spriteHelper, GameConstants.BuffTypes type, float count)
	{
		ItemParameterPresenter itemParameterPresenter = _itemParameters[index];
		itemParameterPresenter.ParameterImage = spriteHelper.GetParameterSpriteByType(type);
		// Grow speed and sale bonus are shown as percentages, other buffs as plain numbers. A sale
		// bonus of 0.25 gives +25%, and a strength of 3 gives +3.
		itemParameterPresenter.ParameterText = "+" + ((type == GameConstants.BuffTypes.Item_GrowSpeedBuff || type == GameConstants.BuffTypes.Item_SaleBonus) ? ((count * 100f) + "%") : count.ToString());
		itemParameterPresenter.gameObject.SetActive(value: true);
	}

	private void OnItemClicked(ViewPresenter button)
	{
		// Clicks on closed items are ignored.
		if (_itemData.IsOpen.Value)
		{
			Notification notification = new Notification(_itemData, new Hashtable());
			NotificationCenter.Instance.PostNotification("HandleItemInfoShouldBeOpenedNotification", notification);
			if (_itemData.IsNew.Value)
			{
				_itemData.ResetItemNewness();
			}
		}
	}

	private void SetupSpriteInfo(ItemCollectionElementSpriteHelper spriteHelper, GameConstants.Rarity rarity, bool isLocked)
	{
		// The icon is refreshed only while the item is open. A closed item keeps the sprite it
		// already has, which Init set to the icon.
		if (_itemData.IsOpen.Value)
		{
			_image.sprite = _itemData.Icon;
		}
		_categoryImage.sprite = spriteHelper.GetCategorySpriteByType(_itemData.Category);
		// The closed image and the mask follow the item's own rarity, while the frame and colors
		// use the rarity argument.
		_closedImage.sprite = spriteHelper.GetClosedItemByType(_itemData.Rarity);
		_maskImage.sprite = spriteHelper.GetMaskSpriteByType(_itemData.Rarity);
		ItemCollectionElementSpriteHelper.RaritySpriteInfo frameSpriteInfoByType = spriteHelper.GetFrameSpriteInfoByType(rarity, isLocked);
		_backFrame.sprite = frameSpriteInfoByType.RaritySprite;
		_backFrame.color = frameSpriteInfoByType.RarityColor;
		_backImage.color = spriteHelper.GetBackColorByType(rarity, isLocked);
		_leafPatternImage.color = spriteHelper.GetLeafColorByType(rarity, isLocked);
		_parameterPanelImage.color = spriteHelper.GetParameterHolderColorByType(rarity, isLocked);
	}

	private void OnDestroy()
	{
		if (_itemData != null)
		{
			_itemData.IsNew.Detach(OnNewStateChanged);
			_itemData.IsOpen.Detach(OnOpenStateChanged);
			base.Command().Clicked -= OnItemClicked;
		}
	}
}
