/*
 * Shows one reward's icon and count on a button. Parent exposes the transform of the element that
 * owns this button.
 */
using System;
using RewardSystem;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemBtnPresenter : UIButtonPresenter
{
  [SerializeField]
  private Image _itemIcon;

  [SerializeField]
  private UILabelPresenter _itemCountLabel;

  [SerializeField]
  private Transform _parent;
  public Transform Parent
  {
    get { return _parent; }
  }

  private int _itemCount;

  public void SetRewardInfo(CountableReward reward, Sprite customSprite)
  {
    _itemCount = reward.Count;

    string amountSymbol = String.Empty;

    // With a custom sprite, the icon is replaced and the count is shown bare. Without one, the
    // icon is left as it is and the count gets a "$" prefix, so 50 becomes "$50".
    if (customSprite != null)
    {
      _itemIcon.sprite = customSprite;
    }
    else
    {
      amountSymbol = "$";
    }

    _itemCountLabel.SetText(amountSymbol + _itemCount.ToString());
  }
}
