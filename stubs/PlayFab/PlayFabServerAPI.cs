// Stand-in for the PlayFab Unity SDK: server calls fail as from a server that can't be reached.
using System;
using PlayFab.ServerModels;

namespace PlayFab
{
    public static class PlayFabServerAPI
    {
        public static void SetTitleData(SetTitleDataRequest request, Action<SetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(SetTitleData)));
        }

        public static void SendPushNotification(SendPushNotificationRequest request, Action<SendPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(SendPushNotification)));
        }
    }
}
