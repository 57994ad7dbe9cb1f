/*
 * Base type for platform push notification clients. The factory always returns the Android client,
 * and subclasses can register a PlayFab id with the backend through a provider held by each
 * instance.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public abstract class PushNotificationsClient
{
    public static PushNotificationsClient GetPushNotificationsClient()
    {
        var client = new AndroidPushNotificationsClient();
        return client;
    }

    public abstract void RegisterForNotifications(Action successCallback, Action<string> errorCallback);

    /// <summary>
    /// Each client instance creates its own provider, which reads the backend URL at creation time.
    /// </summary>
    private readonly DataManagement.PushNotificationsDataProvider _notificationsDataProvider = new DataManagement.PushNotificationsDataProvider();

    protected virtual void RegisterPlayFabID(string playFabId, Action<bool> registeredCallback)
    {
        _notificationsDataProvider.RegisterPlayFabId(playFabId, () =>
        {
            Debug.Log("PlayFab Id registered");
            if (registeredCallback != null) registeredCallback(true);
        }, error =>
        {
            Debug.LogError("PlayFab Id registration failed: " + error);
            if (registeredCallback != null) registeredCallback(false);
        });
    }
}
