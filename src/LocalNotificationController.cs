/*
 * Keeps the set of running grow timers from bus messages and turns it into local notifications
 * through a broker. Each GrowTimerStarted message adds or removes its timer from the list.
 * ScheduleNotifications does nothing until Activate has been called. Once active, it queues a
 * harvest reminder at most once per calendar day, plus two fixed reminders. Low-seed messages are
 * scheduled at once, whether or not the controller is active. The constructor subscribes to the
 * global bus, so DeInit is needed to unsubscribe.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Messaging;

public class LocalNotificationController : IHandleMessage<GrowTimerStarted>, IHandleMessage<SeedsOnAutoPlantingRunningOut>
{
	/// <summary>
	/// NotificationsManager maps a launch body back to its key by value, so each text must stay
	/// distinct.
	/// </summary>
	public static readonly Dictionary<string, string> NotificationTexts = new Dictionary<string, string>
	{
		{ "Harvest notification", "Your crops are ready. Harvest now!" },
		{ "8 hours notification", "Market going mad for a new strain of plant, get growing now." },
		{ "24 hours notification" , "Your employees miss you, help out if you can." },
		{ "48 hours notification", "Your Hempire has grown, come see!" },
		{ "Low on seeds notification", "Running low on seeds. Buy more to keep growing." }
	};
	
	private Notifications.Local.ILocalNotificationBroker _localNotificationBroker;
	private bool _active;
	private List<SystemDateTimer> _startedTimers = new List<SystemDateTimer>();
	
	public DateTime LastSendTime { get; private set; }
	
	public LocalNotificationController (DateTime lastSendTime, Notifications.Local.ILocalNotificationBroker localNotificationsManager)
	{
    LastSendTime = lastSendTime;
		_localNotificationBroker = localNotificationsManager;
		Messaging.GlobalMessageBus.Subscribe<GrowTimerStarted>(this);
		Messaging.GlobalMessageBus.Subscribe<SeedsOnAutoPlantingRunningOut>(this);
	}
	
	public void Activate () {
		_active = true;
	}
	
	public void DeInit () {
		Messaging.GlobalMessageBus.Unsubscribe<GrowTimerStarted>(this);
    Messaging.GlobalMessageBus.Unsubscribe<SeedsOnAutoPlantingRunningOut>(this);
	}
	
	public void ScheduleNotifications ()
	{
		if (!_active)
			return;
		
		// float.MaxValue stays as the result only when the list is empty, and the Count check
		// below then skips the harvest reminder.
		float minimalTimeout = float.MaxValue;
		foreach (SystemDateTimer timer in _startedTimers) {
			if (timer.RemainingTimeSeconds < minimalTimeout) {
				minimalTimeout = timer.RemainingTimeSeconds;
			}
		}
		   
		// The harvest reminder fires half an hour after the shortest timer ends; a timer with 3600
		// s left gives 3600 + 1800 = 5400 s.
		if (_startedTimers.Count > 0 && CanSend ()) {
		  LastSendTime = DateTime.Now;
      _localNotificationBroker.ScheduleLocalNotification(
        (long)minimalTimeout + 1800,
        NotificationTexts["Harvest notification"]);
    }
     
    // These fire at 23.5 h (84600 s) and 47.5 h (171000 s). They are queued on every active call,
    // without the once-a-day check.
    _localNotificationBroker.ScheduleLocalNotification (60 * 60 * 23 + 1800,
      NotificationTexts["24 hours notification"]);
    _localNotificationBroker.ScheduleLocalNotification (60 * 60 * 47 + 1800,
      NotificationTexts["48 hours notification"]);
  }
  
	public void CancelAllNotifications ()
	{
		_localNotificationBroker.CancelAllNotifications();
	}

	public void Handle (object sender, GrowTimerStarted message)
	{
		if (message.IsStarted) {
			_startedTimers.Add(message.Timer);
		} else {
			_startedTimers.Remove(message.Timer);
		}
	}
	
	public void Handle (object sender, SeedsOnAutoPlantingRunningOut message)
	{
		_localNotificationBroker.ScheduleLocalNotification (
			(long)message.TimeLeft, 
			NotificationTexts["Low on seeds notification"]);
	}
	
	/// <summary>
	/// Compares whole days counted from the DateTime tick origin, so this is a calendar-date
	/// change, not 24 elapsed hours. A last send at 23:50 and a call at 00:10 the next day returns
	/// true.
	/// </summary>
	private bool CanSend ()
	{
	  TimeSpan currentTime = new TimeSpan (DateTime.Now.Ticks);
	  TimeSpan lastSendTime = new TimeSpan (LastSendTime.Ticks);
		return (int) currentTime.TotalDays > (int)lastSendTime.TotalDays;
	}
}
