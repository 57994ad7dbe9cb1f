// Stand-in for the PlayFab Unity SDK: the server request and result models the game uses.
namespace PlayFab.ServerModels
{
    public class SetTitleDataRequest
    {
        public string Key;
        public string Value;
    }

    public class SetTitleDataResult
    {
    }

    public class SendPushNotificationRequest
    {
        public string Recipient;
        public string Subject;
        public string Message;
    }

    public class SendPushNotificationResult
    {
    }
}
