/*
 * Push notification client for Android whose registration does nothing but pass "Not implemented"
 * to the error callback.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class AndroidPushNotificationsClient : PushNotificationsClient
{
    public override void RegisterForNotifications(Action successCallback, Action<string> errorCallback)
    {
        if (errorCallback != null) errorCallback("Not implemented");
    }
}
