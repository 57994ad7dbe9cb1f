/*
 * Lazily created singleton that joins the local and remote notification brokers to a persisted
 * NotificationState. InitState must run before Pause, Resume, GetState or grow messages are
 * handled, because it creates the state and the LocalNotificationController. If the permission
 * popup was already shown, InitState activates the controller and may re-register for pushes.
 * Otherwise it listens for grow messages to decide when to show the popup. Pause schedules
 * notifications and Resume cancels them. GetState copies the controller's last send time back for
 * saving. Notification launches are re-posted on the bus as DidLaunchAppWithNotification messages.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Messaging;
using Notifications.Local;
using Notifications.Remote;

namespace Notifications
{
   /// <summary>
   /// Saved between sessions; a fresh instance has no device token and a LastSendTime of now.
   /// </summary>
   public class NotificationState {
     public bool IsFirstTutorialGrow;
     public bool DidShowPermissionPopup;
     /// <summary>
     /// Defaulting to now blocks the daily harvest reminder until the next calendar day for a new
     /// player.
     /// </summary>
     public DateTime LastSendTime = DateTime.Now;
     public string DeviceToken = string.Empty;
   }
   
   public class NotificationsManager : IHandleMessage<StartGrowStrainMessage>
   {
     private ILocalNotificationBroker _localNotificationsBroker;
     private IRemoteNotificationBroker _remoteNotificationsBroker;

     private NotificationState _notificationState;
     
     private LocalNotificationController _localNotificationController;
     private int _plantedPerSessions;

     private NotificationsManager ()
     {
       _localNotificationsBroker = new LocalNotificationsAdapter();
       _localNotificationsBroker.DidLaunchWithLocalNotificationEvent += HandleLaunchWithLocalNotification;
       
       _remoteNotificationsBroker = new RemoteNotificationsAdapter ();
       _remoteNotificationsBroker.OnPushNotificationsReceived += HandleReceivedRemoteNotification;
     }
     
     private static NotificationsManager _instance = null;
     /// <summary>
     /// Built on first access; the private constructor creates both broker adapters and attaches
     /// their event handlers.
     /// </summary>
     public static NotificationsManager Instance {
       get {
         if (_instance == null)
           _instance = new NotificationsManager ();
         return _instance;
       }
     }
     
     /// <summary>
     /// Requires Instance to have been created first, since it calls DeInit on _instance directly.
     /// </summary>
     public static void DeInitStatic ()
     {
       _instance.DeInit ();
       _instance = null;
     }
     
     public void InitState (NotificationState state) {
       // A null saved state is replaced with defaults.
       _notificationState = state ?? new NotificationState ();
       _localNotificationController = new LocalNotificationController (
         _notificationState.LastSendTime,
         _localNotificationsBroker); 
       
       if (_notificationState.DidShowPermissionPopup) {
         
         // Re-registers for remote pushes only when a device token was stored, refreshing it
         // through HandleSuccessRegisterForRemote.
         if (!string.IsNullOrEmpty (_notificationState.DeviceToken)) {
           _remoteNotificationsBroker.OnRegisteredForPushNotifications += HandleSuccessRegisterForRemote;
           _remoteNotificationsBroker.RegisterForNotifications ();
         }
         
         _localNotificationController.Activate ();
       } else {
         // Grow messages are only needed to count plantings toward the popup, so they are
         // subscribed only until it has been shown.
         Messaging.GlobalMessageBus.Subscribe<StartGrowStrainMessage> (this);
       }
     }
     
     /// <summary>
     /// Detaches the bus and broker handlers and drops all references; the manager needs InitState
     /// again before further use.
     /// </summary>
     public void DeInit () {
       Messaging.GlobalMessageBus.Unsubscribe<StartGrowStrainMessage> (this);
       _notificationState = null;
       _localNotificationsBroker = null;
       _remoteNotificationsBroker.OnPushNotificationsReceived -= HandleReceivedRemoteNotification;
       _remoteNotificationsBroker.OnRegisteredForPushNotifications -= HandleSuccessRegisterForRemote;
       _remoteNotificationsBroker = null;
       if (_localNotificationController != null)
         _localNotificationController.DeInit ();
       _localNotificationController = null;
     }
     
     /// <summary>
     /// Queues the reminders when the app goes to the background; the controller skips them unless
     /// activated.
     /// </summary>
     public void Pause () {
       if (_localNotificationController != null)
         _localNotificationController.ScheduleNotifications ();
     }
     
     /// <summary>
     /// Clears every queued local notification when the app returns.
     /// </summary>
     public void Resume () {
       if (_localNotificationController != null)
         _localNotificationController.CancelAllNotifications ();
     }
     
     public NotificationState GetState () {
       // Syncs the controller's last harvest-reminder time into the state so it persists.
       if (_localNotificationController != null)
         _notificationState.LastSendTime = _localNotificationController.LastSendTime;
       
       return _notificationState;
     }
     
     /// <summary>
     /// The first grow with IsFirstTutorialGrow false only sets that flag. Later grows increment a
     /// per-session counter that is not saved, and the popup opens on exactly the third. So after
     /// the tutorial grow, planting three times in one session shows it once.
     /// </summary>
     public void Handle (object sender, StartGrowStrainMessage message) {
       
       if (_notificationState.DidShowPermissionPopup)
         return;
       
       if (!_notificationState.IsFirstTutorialGrow)
       {
         _notificationState.IsFirstTutorialGrow = true;
         return;
       }
       
       ++_plantedPerSessions;
       if (_plantedPerSessions == 3) {
         ShowPermissionsPopup ();
       }
     }
     
     #region Notification actions
     
     private void ShowPermissionsPopup ()
     {
       // Accepting marks the popup as shown, registers remote pushes with token capture, and
       // registers and activates local notifications.
       Action allowHandler = ()=>{
         _notificationState.DidShowPermissionPopup = true;
         
         if (null != _remoteNotificationsBroker) {
           _remoteNotificationsBroker.OnRegisteredForPushNotifications += HandleSuccessRegisterForRemote;
           _remoteNotificationsBroker.RegisterForNotifications();
         } else {
           Logger.Error.Log(this, "_remoteNotificationsBroker is null");
         }
         
         if (null != _localNotificationsBroker) {
           _localNotificationsBroker.RegisterForNotifications ();
           _localNotificationController.Activate ();
         } else {
           Logger.Error.Log(this, "_localNotificationController is null");
         }
         
       };
       // Declining also marks the popup as shown, so it is not offered again, but the local
       // controller is not activated in this session.
       Action laterHandler = ()=>{
         _notificationState.DidShowPermissionPopup = true;
         Messaging.GlobalMessageBus.Post(this, new PushNotificationsDisabledMessage());
       };
       
       RemoteNotificationsPermissionsPopup.Show (allowHandler, laterHandler);
     }
     
     void HandleSuccessRegisterForRemote (string token)
     {
       _notificationState.DeviceToken = token;
     }
     
     /// <summary>
     /// Posts the raw remote payload on the bus as a launch message.
     /// </summary>
     void HandleReceivedRemoteNotification (string payload)
     {
       Messaging.GlobalMessageBus.Post (this, 
         new DidLaunchAppWithNotification(DidLaunchAppWithNotification.NotificationType.Local, 
           payload));
     }
     
     /// <summary>
     /// Launch bodies that match none of the known texts post nothing.
     /// </summary>
     void HandleLaunchWithLocalNotification (string bodyText)
     {
       string launchNotificationPayload = GetIndexForText (bodyText);
       
       if (!string.IsNullOrEmpty(launchNotificationPayload)) {
         Messaging.GlobalMessageBus.Post (this, 
           new DidLaunchAppWithNotification(DidLaunchAppWithNotification.NotificationType.Local, 
             launchNotificationPayload));
       }
     }
     
     /// <summary>
     /// Reverse lookup by value over the text table; it returns the key of the matching text, or an
     /// empty string when none matches.
     /// </summary>
     string GetIndexForText (string sample)
     {
       foreach (KeyValuePair<string, string> pair in LocalNotificationController.NotificationTexts) {
         string text = pair.Value;
         if (text == sample){
           return pair.Key;
         }
       }
       
       return string.Empty;
     }
     
     #endregion
   }
}
