/*
 * Shows the level-up window: the reached level, an animated star and a scrollable list of reward
 * buttons. UpdateRewardItems sizes the scroll view, has it create its elements, then finds the
 * RewardItemBtnPresenter children under _rewardItemParent and fills them by position. Hide
 * destroys those elements before the base hide.
 */
using System.Collections.Generic;
using RewardSystem;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpWindowPresenter : UIDataViewPresenter
{
  [SerializeField]
  private Text _levelLabel;

  [SerializeField]
  private UIButtonPresenter _yesButton;
  public UIButtonPresenter YesButton
  {
    get { return _yesButton; }
  }

  [SerializeField]
  private CustomUiScrollView _customUiScrollView;

  [SerializeField]
  private GameObject _rewardItemParent;
  [SerializeField]
  private LevelUpStarPresenter _levelUpStarPresenter;
  [SerializeField]
  private int _minElementCountBeforeScroll;

  private List<RewardItemBtnPresenter> _rewardsBtnPresenter;

  public override void Init()
  {
    base.Init();

    _levelUpStarPresenter.Init();
  }

  public override void Show()
  {
    base.Show();

    // Making the window the last sibling draws it above the other UI under the same parent.
    transform.SetAsLastSibling();

    _levelUpStarPresenter.StartAnimation();
  }

  public void SetLevel(int level)
  {
    _levelLabel.text = level.ToString();
  }

  /// <summary>
  /// A null list returns at once and leaves the current items as they are. The order of steps
  /// matters: the element count is set, the elements are created, and only then are they looked up.
  /// </summary>
  public void UpdateRewardItems(List<Reward> rewards, Dictionary<Reward, Sprite> customRewardIcons)
  {
    if (rewards == null)
    {
      return;
    }     

    SetRewardData(rewards.Count);

    CreateUiRewardData();

    SetRewardUiData(rewards, customRewardIcons);
  }

  private void SetRewardData(int rewardCount)
  {
    _customUiScrollView.SetElementCount(rewardCount);

    // At or below the threshold the content is clamped and does not scroll. For example, a
    // threshold of 4 with 3 rewards.
    if (rewardCount <= _minElementCountBeforeScroll)
    {
      _customUiScrollView.SetScrollMovementType(ScrollRect.MovementType.Clamped); //no scroll
    }
  }

  private void CreateUiRewardData()
  {
    _customUiScrollView.CreateAllElements();
  }

  private void SetRewardUiData(List<Reward> rewards, Dictionary<Reward, Sprite> customRewardIcons) 
  {
    // Buttons and rewards are matched by index: the i-th button in hierarchy order gets the i-th
    // reward, and the loop runs over the button count. A reward with no entry in customRewardIcons
    // gets a null sprite.
    _rewardsBtnPresenter = GetRewardItemBtnPresenter();

    if(_rewardsBtnPresenter != null)
    {
      for(int i =0; i<_rewardsBtnPresenter.Count; i++)
      {
        var reward = rewards[i];
        Sprite customSprite;
        customRewardIcons.TryGetValue(reward, out customSprite);

        // The as cast passes null for any reward that is not a CountableReward.
        _rewardsBtnPresenter[i].SetRewardInfo(reward as CountableReward, customSprite);
      }
    }
  }

  private List<RewardItemBtnPresenter> GetRewardItemBtnPresenter()
  {
    List<RewardItemBtnPresenter> couterBtnPresenter = new List<RewardItemBtnPresenter>();
    // Fills the list in place with matching components under the parent, in hierarchy order. An
    // empty result is returned as null, so callers check only for null.
    _rewardItemParent.transform.GetComponentsInChildren(couterBtnPresenter);

    if( couterBtnPresenter != null && couterBtnPresenter.Count > 0)
    {
      return couterBtnPresenter;
    }

    return null;
  }

  public override void Hide()
  {    
    // The reward elements are destroyed before the base Hide runs.
    ClearRewardItemParent();

    base.Hide();
  }

  private void ClearRewardItemParent()
  {
    if (_rewardsBtnPresenter != null && _rewardsBtnPresenter.Count >= 1)
    {
      // Each pass takes the first button, removes it from the list and destroys its Parent object
      // rather than the button itself, so the whole element goes.
      while (_rewardsBtnPresenter.Count > 0)
      {
        var uiParent = _rewardsBtnPresenter[0];
        var deleteGameObj = uiParent.Parent.gameObject;
        _rewardsBtnPresenter.Remove(uiParent);
        Destroy(deleteGameObj);
      }
    }
  }

}
