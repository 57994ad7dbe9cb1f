/*
 * Wraps the Pushwoosh plugin singleton. The constructor copies application settings onto it and
 * subscribes private handlers to its three callbacks. Each handler logs the incoming text and
 * re-raises it through this class's matching event, but only when something is subscribed.
 * RegisterForNotifications only starts registration; the token or failure arrives later through
 * those handlers.
 */
using UnityEngine;

namespace Notifications.Remote
{
	public class PushwooshNotificationBroker : INotificationsBroker, IRemoteNotificationBroker
	{
		public event System.Action<string> OnRegisteredForPushNotifications;
		public event System.Action<Error> OnFailedToRegisteredForPushNotifications;
		public event System.Action<string> OnPushNotificationsReceived;

		public PushwooshNotificationBroker()
		{
			Pushwoosh.ApplicationCode = ApplicationEntity.Pushwoosh.ApplicationCode;
			Pushwoosh.GcmProjectNumber = ApplicationEntity.Pushwoosh.GcmProjectNumber;

			Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotificationsHandler;
			Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotificationsHandler;
			Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceivedHandler;
		}

		#region IRemoteNotificationBroker implementation

		public void RegisterForNotifications()
		{
			Pushwoosh.Instance.RegisterForPushNotifications();
		}

		/// <summary>
		/// Returns the event's current delegate, or null when nothing is subscribed; delegates are
		/// immutable, so handlers added later are not reflected in the returned value.
		/// </summary>
		public System.Action<string> GetSuccessRegisterEvent()
		{
			return OnRegisteredForPushNotifications;
		}

		public System.Action<Error> GetFailedRegisterEvent()
		{
			return OnFailedToRegisteredForPushNotifications;
		}

		public System.Action<string> GetPushNotificationsReceivedEvent()
		{
			return OnPushNotificationsReceived;
		}

		#endregion

		private void OnRegisteredForPushNotificationsHandler(string token)
		{
			Logger.Info.Log("PushwooshNotificationBroker. Received token: \n" + token);
			if (OnRegisteredForPushNotifications != null)
			{
				OnRegisteredForPushNotifications(token);
			}
		}

		private void OnFailedToRegisteredForPushNotificationsHandler(string error)
		{
			Logger.Info.Log("PushwooshNotificationBroker. Error ocurred while registering to push notifications: \n" + error);
			// The plugin reports failure only as text, so the Error is built with code 0, and only
			// when a listener exists.
			if (OnFailedToRegisteredForPushNotifications != null)
			{
				Error err = new Error(0, error);
				OnFailedToRegisteredForPushNotifications(err);
			}
		}

		private void OnPushNotificationsReceivedHandler(string payload)
		{
			Logger.Info.Log("PushwooshNotificationBroker. Received push notificaiton: \n" + payload);
			if (OnPushNotificationsReceived != null)
			{
				OnPushNotificationsReceived(payload);
			}
		}
	}
}
