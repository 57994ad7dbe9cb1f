// Stand-in for the PlayFab Unity SDK: the client request and result models the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public bool CreateAccount;
    }

    /// <summary>
    /// This holds only the id and the new-account flag, whereas the SDK's LoginResult also carries
    /// fields such as SessionTicket.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class GetCloudScriptUrlRequest
    {
        public bool Testing;
    }

    public class GetCloudScriptUrlResult
    {
    }

    public class RunCloudScriptRequest
    {
        public string ActionId;
        public object Params;
    }

    public class RunCloudScriptResult
    {
    }

    public class GetContentDownloadUrlRequest
    {
        public string Key;
    }

    public class GetContentDownloadUrlResult
    {
        public string URL;
    }
}
