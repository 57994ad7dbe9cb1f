/*
 * Builds and maintains the scrollable list of the user's quests. SetupQuestUiData binds the window
 * to the current quest collection and creates one QuestItemPresenter per quest, and any later
 * change to that collection triggers a full rebuild. Show and Hide attach and detach both the
 * collection handler and every row's button and quest handlers. Hide also removes all rows from
 * the scroll view. The window registers itself for interaction in Awake and starts out
 * interactive.
 */
using QuestsSystem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using UnityEngine;

public class QuestWindowPresenter : UIDataViewPresenter, IHasIdentifier, IInteractable
{
    private const string kQuestWindowPresenterKey = "QuestWindowPresenter";

    [SerializeField] CustomUiScrollView _customUiScroll;
    [SerializeField] List<QuestItemPresenter> _questPresenters = new List<QuestItemPresenter>();
    [SerializeField] RewardIconHolder _rewardIcon;

    private IObservableReadonlyCollection<IQuestState> _quests;
    private bool _questsSubscribed;

    /// <summary>
    /// Created with true in the constructor; HideQuestWindow does nothing while it is false.
    /// </summary>
    private readonly Property<bool, IInteractable> _isInteractive;

    public string Id
    {
        get { return kQuestWindowPresenterKey; }
    }

    public Property<bool, IInteractable> IsInteractive
    {
        get
        {
            return _isInteractive;
        }
    }

    private QuestWindowPresenter()
    {
        _isInteractive = new Property<bool, IInteractable>(this, true);
    }

    private IObservableReadonlyCollection<IQuestState> Quests
    {
        get { return _quests; }
        set
        {
            if (ReferenceEquals(_quests, value))
                return;

            _quests = value;
        }
    }

    private void Awake()
    {
        Game.Interaction.Register(this);

        // Replaces any holder assigned in the inspector with the one owned by the avatar holder
        // singleton.
        _rewardIcon = MonoSingleton<AvatarHolderPresenter>.Instance.RewardIconHolder;
    }

    public override void Show()
    {
        for (int i = 0; i < _questPresenters.Count; i++)
        {
            // Detaching first keeps the handlers from being added twice, since the button
            // subscriptions have no guard of their own.
            UnsubscribeQuestItem(_questPresenters[i]);
            SubscribeQuestItem(_questPresenters[i]);
        }

        SubsribeQuests();

        base.Show();
    }

    public override void Hide()
    {
        for (int i = 0; i < _questPresenters.Count; i++)
        {
            UnsubscribeQuestItem(_questPresenters[i]);
        }

        // Hide leaves no rows behind, so after Show the list stays empty until SetupQuestUiData or
        // a collection change rebuilds it.
        CleanupPresenters();

        UnsubsribeQuests();

        base.Hide();
    }

    public void HideQuestWindow()
    {
        if (_isInteractive.Value)
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType.QuestWindow);
    }

    public void SetupQuestUiData()
    {
        var cachedQuests = _quests;
        var currentQuests = Game.Controller.User.Quests.States;

        // Unsubscribing has to happen before _quests is replaced, because UnsubsribeQuests
        // detaches from whatever _quests holds; on the first call _quests is null and it does
        // nothing.
        var newSubscriber = !ReferenceEquals(cachedQuests, currentQuests);

        if (newSubscriber)
        {
            UnsubsribeQuests();
        }

        _quests = currentQuests;

        if (newSubscriber)
        {
            SubsribeQuests();
        }

        UpdateQuestUiData();
    }

    private void UpdateQuestUiData()
    {
        // Rebuilds from scratch: all rows are removed, then one row is added per quest in
        // collection order.
        CleanupPresenters();

        for (int i = 0; i < _quests.Count; i++)
        {
            AddQuestItem(_quests[i]);
        }
    }

    private void AddQuestItem(IQuestState qUiData)
    {
        var scrollElement = _customUiScroll.AddScrollElement();
        var questItemPresenterComponent = scrollElement.transform.GetComponent<QuestItemPresenter>();
        questItemPresenterComponent.Init();

        var rewardsType = qUiData.Reward;

        // Without a reward icon holder, the row is added but no quest data is bound to it; a quest
        // with no reward gets a null sprite placed at position zero.
        if (_rewardIcon != null)
        {
            questItemPresenterComponent.SetupQuestItemData(qUiData,
            rewardsType == null ? null : _rewardIcon.GetSpriteByRewardsType(rewardsType),
            rewardsType == null ? Vector2.zero : _rewardIcon.GetSpritePositionByRewardsType(rewardsType));
        }

        _questPresenters.Add(questItemPresenterComponent);

        // Detaching before attaching means the row never holds its handlers twice.
        UnsubscribeQuestItem(questItemPresenterComponent);
        SubscribeQuestItem(questItemPresenterComponent);
    }

    private void SubscribeQuestItem(QuestItemPresenter qItemPresenter)
    {
        qItemPresenter.EnableButtons();
    }

    private void UnsubscribeQuestItem(QuestItemPresenter qItemPresenter)
    {
        qItemPresenter.DisableButtons();
    }

    private void RemoveQuestItem(QuestItemPresenter qItemPresenter)
    {
        qItemPresenter.DisableButtons();
    }

    private void CleanupPresenters()
    {
        if (_questPresenters.Count < 1)
            return;

        // Each row's handlers are detached before its element leaves the scroll view, so removed
        // rows stop reacting to clicks and quest events.
        for (int i = 0; i < _questPresenters.Count; i++)
        {
            var questItemPresenterComponent = _questPresenters[i];
            RemoveQuestItem(questItemPresenterComponent);
            _customUiScroll.RemoveElement(questItemPresenterComponent.transform);
        }
        _questPresenters.Clear();
    }

    private void OnQuestsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The event arguments are ignored; any change to the collection causes a full rebuild.
        UpdateQuestUiData();
    }

    private void SubsribeQuests()
    {
        if (_quests != null && !_questsSubscribed)
        {
            _quests.CollectionChanged += OnQuestsChanged;
            _questsSubscribed = true;
        }
    }

    private void UnsubsribeQuests()
    {
        if (_quests != null && _questsSubscribed)
        {
            _quests.CollectionChanged -= OnQuestsChanged;
            _questsSubscribed = false;
        }
    }
}
