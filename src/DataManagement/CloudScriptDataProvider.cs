/*
 * Sends a push notification by running the "SendPushNote" cloud script action with the message,
 * subject and user id as parameters. It first goes through GetCloudScriptUrl, which ensures a
 * PlayFab login and fetches the script URL, and only then runs the script. Failures at the login,
 * URL or script stage are all routed through HandleError to the caller's error callback.
 */
using Core.Serialization;
using PlayFab;
using PlayFab.ClientModels;
using System;

namespace DataManagement
{
    public class CloudScriptDataProvider : PlayFabDataProvider<object>
    {
        public CloudScriptDataProvider()
        {
        }

        public void SendPushNotification(string userId, string subject, string message, Action success, ErrorResultHandler error)
        {
            const string actionId = "SendPushNote";

            GetCloudScriptUrl(urlResult =>
            {
                // Params is an anonymous object, so the script receives fields named message,
                // subject and userId; renaming these locals changes the payload.
                PlayFabClientAPI.RunCloudScript(new RunCloudScriptRequest { ActionId = actionId, Params = new { message, subject, userId } }, result =>
                {
                    if (success != null)
                    {
                        success();
                    }
                }, errorResult =>
                {
                    HandleError(errorResult, error);
                });
            }, error);
        }


        void GetCloudScriptUrl(Action<GetCloudScriptUrlResult> success, ErrorResultHandler error)
        {
            // The callback handed to TryLogin receives either true with no error or false with the
            // login error.
            Action<bool, PlayFabError> loggedIn = (loginResult, loginError) =>
            {
                if (loginResult)
                {
                    // Testing = false asks for the non-testing cloud script endpoint.
                    var request = new GetCloudScriptUrlRequest { Testing = false };
                    PlayFabClientAPI.GetCloudScriptUrl(request, result => { if (success != null) { success(result); } }, playFabError => { HandleError(playFabError, error); });
                }
                else
                {
                    HandleError(loginError, error);
                }
            };

            TryLogin(loggedIn);
        }
    }
}
