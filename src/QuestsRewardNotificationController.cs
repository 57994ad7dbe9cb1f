/*
 * Feeds completed quests into the HUD notification queue. Each QuestCompleteMessage whose quest is
 * in the Completed state becomes an item that carries the quest and a click action. Clicking a
 * notification posts HandleOpenQuestsWindow, and this controller also observes that notification
 * to cancel queued and shown notifications when the quests window opens. Init and DeInit pair
 * these subscriptions.
 */
using Core.Messaging;
using NotificationScripts;
using QuestsSystem;
using System.Collections.Generic;
using UnityEngine;

public class QuestsRewardNotificationController : RootPanelController,
    IHandleMessage<QuestCompleteMessage>
{
    [SerializeField]
    private HUDNotificationsController _notificationsController;

    void IHandleMessage<QuestCompleteMessage>.Handle(object sender, QuestCompleteMessage message)
    {
        UpdateQueue(message.Quest);
    }

    public void Init()
    {
        Messaging.GlobalMessageBus.Subscribe<QuestCompleteMessage>(this);
        NotificationCenter.Instance.AddObserver(OnQuestWindowOpening, "HandleOpenQuestsWindow", false);
    }

    public void DeInit()
    {
        Messaging.GlobalMessageBus.Unsubscribe<QuestCompleteMessage>(this);
        NotificationCenter.Instance.RemoveObserver(OnQuestWindowOpening, "HandleOpenQuestsWindow");

    }

    [ContextMenu("Test")]
    public void TestEnqueue()
    {
        TestEnqueue(1);
    }

    [ContextMenu("Test Multiple")]
    public void TestEnqueueMultiple()
    {
        TestEnqueue(5);
    }

    /// <summary>
    /// Enqueues count text-only items numbered from 0, which the control shows through its JustText
    /// branch.
    /// </summary>
    public void TestEnqueue(int count)
    {
        for (int i = 0; i < count;  i++)
        {
            _notificationsController.Enqueue(CreateFakeData(i));
        }
    }

    private void UpdateQueue(IQuestState quest)
    {
        // Messages for quests in any other state are ignored.
        if (quest.CurrentState.Value == QuestStates.Completed)
        {
            _notificationsController.Enqueue(CreateUIData(quest));
        }
    }    

    private UIData CreateUIData(IQuestState quest)
    {
        var data = new Dictionary<string, object>();
        data["Quest"] = quest;
        // The cast stores the method group as an Action, which the control reads back with an as
        // Action check.
        data["OnClick"] = (System.Action)OnQuestItemClick;
        return new UIData(data);
    }

    private UIData CreateFakeData(int index = 0)
    {
        var data = new Dictionary<string, object>();
        data["OnClick"] = (System.Action)OnQuestItemClick;
        data["JustText"] = string.Format("DEMO TEXT #{0}", index);
        return new UIData(data);
    }

    private void OnQuestWindowOpening(Notification notification)
    {
        _notificationsController.CancelAll();
    }

    private void OnQuestItemClick()
    {
        NotificationCenter.Instance.PostNotification("HandleOpenQuestsWindow");
    }
}
