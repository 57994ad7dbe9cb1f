/*
 * Displays one quest row: name, progress bar, reward icon and count, and skip and close buttons. A
 * window calls Init to reset the row to its open look, then SetupQuestItemData to bind an
 * IQuestState. After that the row follows the quest's state, skip flag and progress through their
 * ValueChanged events. EnableButtons and DisableButtons attach and detach the button handlers and
 * the quest handlers together.
 */
using QuestsSystem;
using UnityEngine;
using UnityEngine.UI;

public class QuestItemPresenter : UIPanelPresenter
{
    [SerializeField]
    private GameObject _openPanel;
    [SerializeField]
    private GameObject _passedPanel;
    [SerializeField]
    private GameObject _passedRewardIcon;
    [SerializeField]
    private UIProgressBarPresenter _questProgress;
    [SerializeField]
    private UILabelPresenter _questName;
    [SerializeField]
    private UILabelPresenter _collectText;
    [SerializeField]
    private Image _rewardIcon;
    [SerializeField]
    private UILabelPresenter _rewardCount;
    [SerializeField]
    private UIButtonPresenter _abortButton;
    [SerializeField]
    private UIButtonPresenter _closeQuestButton;

    private IQuestState _quest;

    /// <summary>
    /// True while the three quest handlers are attached, so SubscribeQuest can be called from both
    /// SetupQuestItemData and EnableButtons without doubling the handlers.
    /// </summary>
    private bool _subscribed;

    /// <summary>
    /// Switches the row to its passed look; Init is the only method that switches it back.
    /// </summary>
    public void OnQuestPassed()
    {
        HideOpenPanel();
        HideProgessValue();
        ShowPassedPanel();
        ShowCollectText();
    }

    public void SetupQuestItemData(IQuestState qUiData, Sprite rewardIcon, Vector2 rewardIconPosition)
    {
        // This must run before _quest is replaced, because UnsubscribeQuest detaches from whatever
        // _quest holds; otherwise the previous quest would keep updating this row.
        UnsubscribeQuest();
        SetQuestUiData(qUiData);

        // A reward that is not countable gives a null count, which is passed to SetText as it is.
        var rewardCountableReward = _quest.Reward as RewardSystem.CountableReward;
        _rewardCount.SetText(rewardCountableReward?.Count.ToString());
        _rewardIcon.sprite = rewardIcon;
        _rewardIcon.rectTransform.anchoredPosition = rewardIconPosition;

        // The handlers are called once by hand so the row shows the current values before any
        // change event arrives; a quest that is already Completed switches to the passed look
        // here.
        OnQuestStateChanged(_quest.CurrentState.Value);
        OnQuestCanSkipChanged(_quest.CanSkip.Value);
        SubscribeQuest();
    }

    /// <summary>
    /// Resets the row to its open look; it is called before SetupQuestItemData, so a completed
    /// quest can still override it.
    /// </summary>
    public void Init()
    {
        HidePassedPanel();
        HideCollectText();
        ShowProgressValue();
        ShowOpenPanel();
    }

    public void EnableButtons()
    {
        SubscribeAbortButton();
        SubscribeCloseQuestButton();
        SubscribeQuest();
    }

    public void DisableButtons()
    {
        UnsubscribeAbortButton();
        UnsubscribeClosedButton();
        UnsubscribeQuest();
    }

    private void SetQuestUiData(IQuestState qUiData)
    {
        _quest = qUiData;
        _questName.SetText(_quest.Description);
        _questProgress.SetProgress(_quest.CalculatedProgress.Value);
        _questProgress.SetValueProgress(_quest.CurrentProgress.Value, _quest.TargetProgress);
    }

    private void OnQuestStateChanged(QuestStates questState)
    {
        // Only Completed changes the view; moving to any other state leaves the panels as they
        // are.
        if (questState == QuestStates.Completed)
        {
            OnQuestPassed();
        }
    }

    private void OnQuestCanSkipChanged(bool canSkip)
    {
        // The abort button is optional and is checked with Unity's null test, while the close
        // button is used without a check.
        if (_abortButton)
            _abortButton.gameObject.SetActive(canSkip);
    }

    private void OnQuestProgressChanged(int progress)
    {
        // The new value is ignored; the name and both progress displays are read again from
        // _quest.
        SetQuestUiData(_quest);
    }

    private void SubscribeAbortButton()
    {
        if (_abortButton)
            _abortButton.Command().Clicked += OnSkipButtonClicked;
    }

    private void UnsubscribeAbortButton()
    {
        if (_abortButton)
            _abortButton.Command().Clicked -= OnSkipButtonClicked;
    }

    private void SubscribeCloseQuestButton()
    {
        _closeQuestButton.Command().Clicked += OnCloseQuestButtonClicked;
    }

    private void UnsubscribeClosedButton()
    {
        _closeQuestButton.Command().Clicked -= OnCloseQuestButtonClicked;
    }

    private void ShowOpenPanel()
    {
        _openPanel.SetActive(true);
    }

    private void HideOpenPanel()
    {
        _openPanel.SetActive(false);
    }

    private void ShowPassedPanel()
    {
        _passedPanel.SetActive(true);
    }

    private void HidePassedPanel()
    {
        _passedPanel.SetActive(false);
    }

    private void ShowCollectText()
    {
        _collectText.gameObject.SetActive(true);
    }

    private void HideCollectText()
    {
        _collectText.gameObject.SetActive(false);
    }

    private void ShowProgressValue()
    {
        _questProgress.ShowValueProgress();
    }

    private void HideProgessValue()
    {
        _questProgress.HideValueProgress();
    }

    private void OnSkipButtonClicked(ViewPresenter button)
    {
        _quest.Skip();
    }
    private void OnCloseQuestButtonClicked(ViewPresenter button)
    {
        _quest.Close();
    }

    private void SubscribeQuest()
    {
        if (_subscribed || _quest == null)
            return;

        _subscribed = true;
        _quest.CurrentState.ValueChanged += OnQuestStateChanged;
        _quest.CanSkip.ValueChanged += OnQuestCanSkipChanged;
        _quest.CurrentProgress.ValueChanged += OnQuestProgressChanged;

    }
    private void UnsubscribeQuest()
    {
        // The flag is cleared even when no quest is bound, so a later SubscribeQuest can attach to
        // the next quest.
        _subscribed = false;

        if (_quest == null)
            return;

        _quest.CurrentState.ValueChanged -= OnQuestStateChanged;
        _quest.CanSkip.ValueChanged -= OnQuestCanSkipChanged;
        _quest.CurrentProgress.ValueChanged -= OnQuestProgressChanged;
    }
}
