/*
 * Broker backed by the VoxelBusters NativePlugins NotificationService. It turns a delay in seconds
 * and a message into a CrossPlatformNotification, schedules it, and returns the plugin's id. When
 * the service is null, every call becomes a no-op and scheduling returns an empty string.
 * Construction clears pending local notifications and hooks the plugin's static launch event,
 * which is re-raised with only the alert body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

namespace Notifications.Local
{
  public class VBLocalNotificationManager : ILocalNotificationBroker, INotificationsBroker {
  	private string _title;  
    
  	private string _iconName = "NativePlugins.png";
    private string _soundName = "Notification.mp3";
    
	private NotificationService _notificationService;
  	
  	public VBLocalNotificationManager (string title)
  	{
  		_title = title;
  		_notificationService = NPBinding.NotificationService;
		// On a null service the constructor returns early, so pending notifications are not
		// cancelled and the launch handler is never attached.
		if (null == _notificationService) {
			Logger.Error.Log(this, "NotificationService is null");
			return;
		}
  		// Clears notifications left queued by an earlier run before new ones are scheduled.
  		CancelAllNotifications ();
  		// Static event: the plugin holds this instance through the handler for as long as it stays
  		// subscribed.
  		NotificationService.DidLaunchWithLocalNotificationEvent +=
  			HandleLaunchedWithLocalNotification;
  	}
  	
  	#region ILocalNotificationBroker implementation
	
	public event Action<string> DidLaunchWithLocalNotificationEvent;
    
    public void RegisterForNotifications () {
		if (null != _notificationService) {
			_notificationService.RegisterNotificationTypes (NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);
		}
    }

    public string ScheduleLocalNotification (long seconds, string message) {
		// The notification is built even when the service is null; it is then discarded and an
		// empty id is returned.
		CrossPlatformNotification notification = CreateNotification (seconds, message);
		if (null != _notificationService) {
		  return _notificationService.ScheduleLocalNotification (notification);
		} 
		return string.Empty;
    }

    public void CancelNotification (string key) {
      	if (null != _notificationService) {
      		_notificationService.CancelLocalNotification (key);
      	}
    }

    public void CancelAllNotifications () {
	  	if (null != _notificationService) {
  			_notificationService.CancelAllLocalNotification ();
  		}
    }

	#endregion
	
	void HandleLaunchedWithLocalNotification (CrossPlatformNotification notification)
	{
		if (null != DidLaunchWithLocalNotificationEvent) {
			// Only AlertBody is passed on; NotificationsManager identifies the notification by
			// matching this text.
			DidLaunchWithLocalNotificationEvent (notification.AlertBody);
		}
	}
    
    /// <summary>
    /// The fire date is the local clock at creation plus the delay, so 5400 s requested at 12:00
    /// fires at 13:30. The title fills both the Android content title and the tag, and the default
    /// repeat interval is NONE.
    /// </summary>
    private CrossPlatformNotification CreateNotification (long _fireAfterSec, string message, eNotificationRepeatInterval _repeatInterval = eNotificationRepeatInterval.NONE) {
      // iOS specific properties
      IDictionary userInfo = new Dictionary<string, string>();
      userInfo["data"] = "add what is required";
      
      CrossPlatformNotification.iOSSpecificProperties _iosProperties = new CrossPlatformNotification.iOSSpecificProperties();
      _iosProperties.HasAction            = true;
      _iosProperties.AlertAction          = "slide to view";
      
      // android specific properties
      CrossPlatformNotification.AndroidSpecificProperties _androidProperties  = new CrossPlatformNotification.AndroidSpecificProperties();
      _androidProperties.ContentTitle   = _title;
      _androidProperties.TickerText     = message;
      _androidProperties.LargeIcon      = _iconName;
      _androidProperties.Tag            = _title;
      
      // notification data
      CrossPlatformNotification _notification = new CrossPlatformNotification() {
      AlertBody         = message,
      FireDate          = System.DateTime.Now.AddSeconds(_fireAfterSec),
      RepeatInterval    = _repeatInterval,
      UserInfo          = userInfo,
      SoundName         = _soundName,
      iOSProperties     = _iosProperties,
      AndroidProperties = _androidProperties
      };
      
      return _notification;
    }
   } 
}
