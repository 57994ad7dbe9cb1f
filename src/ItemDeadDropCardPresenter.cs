/*
 * Fills a reward card's UI from an ItemDeadDropCard. UpdateData sets the item name and chooses
 * between the outfit sprite and the plain icon. It then hides every stat slot and re-enables slots
 * depending on whether the item targets a building or a human. Building items get one slot per
 * buff, plus an optional duration slot. Human items show every character stat label, defaulting to
 * "0" and overwritten by matching buffs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DeadDrop.Models;
using InventorySystem.Models;
using UnityEngine.UI;

public class ItemDeadDropCardPresenter : MonoBehaviour
{
	[SerializeField] AssignmentPanelPresenter _assignmentPanelPresenter;
	[SerializeField] UILabelPresenter _itemName;
	[SerializeField] Image _itemImageOutfit;
	[SerializeField] Image _itemImage;

	[Header("Stats")]
	[SerializeField] Text[] _statLabels;
	[SerializeField] Color[] _characterStatLabelColor; //0-Strength 1-Intelligence 2-Speed 3-Charisma
	[SerializeField] Image[] _characterStatImages; //0-Strength 1-Intelligence 2-Speed 3-Charisma
	/// <summary>
	/// Indexed in step with _characterStatImages and _statLabels, so it must have at least as many
	/// entries as _characterStatImages.
	/// </summary>
	[SerializeField] Image[] _buildingStatImages;
	[SerializeField] Sprite _growSpeedItemImage; 
	[SerializeField] Color _growSpeedItemColor; 
	[SerializeField] Sprite _saleBonusItemImage; 
	[SerializeField] Color _saleBonusItemColor; 
	[SerializeField] Sprite _durationItemImage; 
	[SerializeField] Color _durationItemColor; 

	


	ItemDeadDropCard _card;

	
	public void UpdateData(ItemDeadDropCard card)
	{
		_card = card;
		_itemName.SetText(card.Reward.Item.Name, false);

		ItemAssignment itemAssignment = _card.Reward.Item.Assignment;

		if(itemAssignment.TargetType == GameConstants.Items.Assignment.Human &&
			itemAssignment.CanAssignToHumanClothes)
		{
			_itemImageOutfit.sprite = _card.Reward.Item.OutfitItemSprite;
			_itemImage.enabled = false;
			_itemImageOutfit.enabled = true;
		}
		else
		{
			_itemImage.sprite = _card.Reward.Item.Icon;
			_itemImage.enabled = true;
			_itemImageOutfit.enabled = false;
		}

		// Clears the slots a previously shown card may have left enabled before the branches below
		// re-enable only what this item needs.
		for(int i=0; i<_characterStatImages.Length; i++)
		{
			_characterStatImages[i].enabled = false;
			_buildingStatImages[i].enabled = false;
			_statLabels[i].enabled = false;
		}

		switch(itemAssignment.TargetType)
		{
			case GameConstants.Items.Assignment.Building:
			{
				_assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Building);
				int index = 0;
				foreach(KeyValuePair<GameConstants.BuffTypes,float> buff in card.Reward.Item.Buffs)
				{
					_buildingStatImages[index].enabled = true;
					_statLabels[index].enabled = true;
					// Building buff values are fractions, so 0.25 renders as "+25%".
					_statLabels[index].text = "+" + (buff.Value*100f).ToString() + "%";

					// Buff keys other than these two keep whatever color and sprite the slot last
					// had.
					switch(buff.Key)
					{
						case GameConstants.BuffTypes.Item_GrowSpeedBuff:
						{
							_statLabels[index].color = _growSpeedItemColor;
							_buildingStatImages[index].sprite = _growSpeedItemImage;
							break;
						}
						case GameConstants.BuffTypes.Item_SaleBonus:
						{
							_statLabels[index].color = _saleBonusItemColor;
							_buildingStatImages[index].sprite = _saleBonusItemImage;
							break;
						}
					}

					index++;
				}
				// The duration slot goes right after the buff slots and is only added when a free
				// slot remains; with two buffs it lands in slot 2.
				if(card.Reward.Item.TimeToLive > 0 && card.Reward.Item.Buffs.Count < _buildingStatImages.Length)
				{
					float hours = card.Reward.Item.TimeToLive;
					int index3 = card.Reward.Item.Buffs.Count;
					_buildingStatImages[index3].enabled = true;
					_statLabels[index3].enabled = true;
					// TimeToLive is divided by 60 and formatted with "##.#", so 90 shows as
					// "1.5min".
					_statLabels[index3].text = (hours/60f).ToString("##.#") + "min";

					_statLabels[index3].color = _durationItemColor;
					_buildingStatImages[index3].sprite = _durationItemImage;
				}
				break;
			}
			case GameConstants.Items.Assignment.Human:
			{
				// Hand assignment takes precedence over clothes; if neither flag is set, the panel
				// keeps its previous type.
				if(itemAssignment.CanAssignToHumanHand)
				{
					_assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Items);
				}
				else if(itemAssignment.CanAssignToHumanClothes)
				{
					_assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Outfits);
				}
				
				
				
				// The loop bound is _statLabels.Length, but it also indexes _characterStatImages
				// and _characterStatLabelColor, so all three arrays must line up in the Strength,
				// Intelligence, Speed, Charisma order.
				for(int i=0; i<_statLabels.Length; i++)
				{
					_characterStatImages[i].enabled = true;
					_statLabels[i].enabled = true;
					_statLabels[i].color = _characterStatLabelColor[i];
					_statLabels[i].text = "0";
				}

				// Character buffs show raw values rather than percentages, and a stat with no
				// matching buff keeps its "0".
				foreach(KeyValuePair<GameConstants.BuffTypes,float> buff in card.Reward.Item.Buffs)
				{
					switch(buff.Key)
					{
						case GameConstants.BuffTypes.Item_AddStrength:
						{
							_statLabels[0].text = "+" + buff.Value.ToString();
							break;
						}
						case GameConstants.BuffTypes.Item_AddIntelligence:
						{
							_statLabels[1].text = "+" + buff.Value.ToString();
							break;
						}
						case GameConstants.BuffTypes.Item_AddSpeed:
						{
							_statLabels[2].text = "+" + buff.Value.ToString();
							break;
						}
						case GameConstants.BuffTypes.Item_AddCharisma:
						{
							_statLabels[3].text = "+" + buff.Value.ToString();
							break;
						}
					}
				}
				break;
			}
		}
		
	}

}
