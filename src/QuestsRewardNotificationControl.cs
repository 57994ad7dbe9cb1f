/*
 * Slides a notification panel from its starting anchored position to a set show position, filling
 * it from the data first. Data with a Quest key shows the quest description, and for completed
 * quests the complete label and the amount and icon of a countable reward. Without one, the
 * JustText string fills the header. Clicking the background invokes the OnClick action from the
 * last applied data.
 */
using QuestsSystem;
using RewardSystem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class QuestsRewardNotificationControl : HUDNotificationControl
{
    [SerializeField]
    private Vector2 _showPosition;

    [Header("UI Presenters")]
    [SerializeField]
    private UIButtonPresenter _backgroundButton;

    [SerializeField]
    private UILabelPresenter _headerText;

    [SerializeField]
    private UIProgressBarPresenter _progressPresenter;

    [SerializeField]
    private UILabelPresenter _completeText;

    [SerializeField]
    private UILabelPresenter _rewardCountValue;

    [SerializeField]
    private Image _rewardIcon;
    [SerializeField]
    private RewardIconHolder _iconHolder;

    [SerializeField]
    private float AnimationDuration = .6f;

    private Vector2 _startPosition;
    private RectTransform _rectTransform;

    private Action _onClickCallback;

    protected void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // The position read at Awake is the hidden position that StartHide slides back to.
        _startPosition = _rectTransform.anchoredPosition;

        // The serialized icon holder is replaced at Awake by the one from the shared avatar
        // holder.
        _iconHolder = AvatarHolderPresenter.Instance.RewardIconHolder;

        if (_backgroundButton)
        {
            _backgroundButton.Command().Clicked += BackgroundButtonClicked;
        }
    }

    protected override IEnumerator StartShow(UIData data)
    {
        ApplyData(data);
        // Starting from the current position means a show that cuts off a hide continues from
        // where the panel is.
        yield return Animate(_rectTransform.anchoredPosition, _showPosition);
    }

    protected override IEnumerator StartHide()
    {
        yield return Animate(_rectTransform.anchoredPosition, _startPosition);
    }

    private void ApplyData(UIData data)
    {
        // A missing or non-Action value leaves the callback null, so clicks then do nothing.
        _onClickCallback = data.GetDataForKey("OnClick") as Action;

        var quest = data.GetDataForKey("Quest") as IQuestState;

        if (quest != null)//Its Quest Notification
        {
            _headerText.SetText(quest.Description);
            if (quest.CurrentState.Value == QuestStates.Completed)
            {
                ShowCompleteLabel();
                _progressPresenter.HideValueProgress();

                // Only countable rewards set the amount and icon, and other rewards leave the
                // previous values.
                var reward = quest.Reward as CountableReward;
                if (reward != null)
                {
                    _rewardCountValue.SetText(reward.Count.ToString());
                    if (_rewardIcon != null)
                    {
                        _rewardIcon.sprite = _iconHolder.GetSpriteByRewardsType(reward);
                    }
                }
                ShowCompleteLabel();
            }
        }
        else //Test Data
        {
            var text = data.GetDataForKey("JustText") as string;
            if (_headerText)
            {
                _headerText.SetText(text);
            }
        }
    }

    private void BackgroundButtonClicked(ViewPresenter button)
    {
        if (_onClickCallback != null)
        {
            _onClickCallback();
        }
    }

    private IEnumerator Animate(Vector2 from, Vector2 to)
    {
        // Progress is elapsed time over duration; with 0.6 seconds and a 0.1-second frame, the
        // first step covers one sixth of the way, and Vector2.Lerp clamps the ratio so the final
        // frame lands on the target.
        float left = AnimationDuration;

        while (left > 0)
        {
            left -= Time.deltaTime;
            _rectTransform.anchoredPosition = Vector2.Lerp(from, to, (AnimationDuration - left) / AnimationDuration);
            yield return null;
        }
    }

    private void ShowCompleteLabel()
    {
        _completeText.Show();
    }

    private void HideCompleteLabel()
    {
        _completeText.Hide();
    }
}
