/*
 * Wraps a VBLocalNotificationManager built with a fixed title. It passes registration, scheduling
 * and cancellation straight through and logs each scheduled message with its delay. It re-raises
 * the inner launch event as its own, so listeners subscribe to the adapter rather than to the
 * plugin wrapper.
 */
using System;
using UnityEngine;

namespace Notifications.Local
{
  public class LocalNotificationsAdapter : ILocalNotificationBroker, INotificationsBroker {
    private ILocalNotificationBroker _localNotificationBroker;
    
    private string _title = "DrasaVo";
    
    public event Action<string> DidLaunchWithLocalNotificationEvent;
    
    public LocalNotificationsAdapter ()
    {
      // Creating the inner manager cancels every pending local notification, so building this
      // adapter has that effect too.
      _localNotificationBroker = new VBLocalNotificationManager (_title);
      _localNotificationBroker.DidLaunchWithLocalNotificationEvent += 
        HandleDidLaunchWithLocalNotification;
    }
    
    public void RegisterForNotifications () {
      _localNotificationBroker.RegisterForNotifications ();
    }

    public string ScheduleLocalNotification (long seconds, string message) {
      Debug.Log ("Did schedule notification: "+message + " in seconds: " + seconds);
      string id = _localNotificationBroker.ScheduleLocalNotification (seconds, message);
      
      return id;
    }

    public void CancelNotification (string key) {
      _localNotificationBroker.CancelNotification (key);
    }

    public void CancelAllNotifications () {
      _localNotificationBroker.CancelAllNotifications ();
    }
  
	void HandleDidLaunchWithLocalNotification (string bodyText)
	{
		// Raises the event only when it has subscribers, forwarding the alert body unchanged.
		if (null != DidLaunchWithLocalNotificationEvent) {
			DidLaunchWithLocalNotificationEvent (bodyText);
		}
	}
   } 
}
