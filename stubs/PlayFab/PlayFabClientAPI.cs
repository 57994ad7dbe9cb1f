// Stand-in for the PlayFab Unity SDK: sign-in answers with an id made from the device id; every other call fails as offline.
using System;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Unlike the SDK, this answers before it returns, ignores CreateAccount and leaves
            // NewlyCreated false; the id is the first 8 bytes of the hash in hex.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(request.AndroidDeviceId ?? string.Empty));
            var result = new LoginResult { PlayFabId = Convert.ToHexString(hash, 0, 8) };
            if (resultCallback != null)
            {
                resultCallback(result);
            }
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(GetTitleData)));
        }

        public static void GetCloudScriptUrl(GetCloudScriptUrlRequest request, Action<GetCloudScriptUrlResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(GetCloudScriptUrl)));
        }

        public static void RunCloudScript(RunCloudScriptRequest request, Action<RunCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(RunCloudScript)));
        }

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(GetContentDownloadUrl)));
        }
    }
}
