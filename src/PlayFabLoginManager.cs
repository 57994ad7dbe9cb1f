/*
 * Holds process-wide PlayFab login state tied to the current environment's game ID. Whenever
 * PlayFabSettings.TitleId differs from that ID, it switches TitleId and clears the login flag and
 * user id. This check runs in the static constructor, on each LoggedIn read and at the start of
 * each Login. Login signs in with a device ID that persists in PlayerPrefs, and the result
 * handlers record the outcome before calling back.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public static class PlayFabLoginManager
{
    private const string PlayerPrefsDeviceIdKey = "device_id";
    private static bool _loggedIn;

    static PlayFabLoginManager()
    {
        CheckEnviromentChange();
    }

    public static bool LoggedIn
    {
        get
        {
            CheckEnviromentChange();
            return _loggedIn;
        }

        private set { _loggedIn = value; }
    }


    public static string UserId { get; private set; }

    /// <summary>
    /// If the environment's GameID changes at runtime, the next LoggedIn read returns false, so
    /// providers log in again under the new title.
    /// </summary>
    private static void CheckEnviromentChange()
    {
        if (PlayFabSettings.TitleId != ApplicationEntity.Environment.GameID)
        {
            PlayFabSettings.TitleId = ApplicationEntity.Environment.GameID;
            LoggedIn = false;
            UserId = string.Empty;
        }
    }

    /// <summary>
    /// The first call stores SystemInfo.deviceUniqueIdentifier, or a generated "anonymous_" GUID if
    /// that is empty, and later calls return the stored value so the login identity stays the same
    /// across runs.
    /// </summary>
    public static string GetDeviceId()
    {
        var result = PlayerPrefs.GetString(PlayerPrefsDeviceIdKey);
        if (string.IsNullOrEmpty(result))
        {
            result = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(result))
            {
                result = GenerateAnonymousUserId();
            }
            PlayerPrefs.SetString(PlayerPrefsDeviceIdKey, result);
        }
        return result;
    }

    public static void Login(string id = "", bool createAccount = true, Action<string> onSuccess = null, Action<PlayFabError> onError = null)
    {
        CheckEnviromentChange();
        if (string.IsNullOrEmpty(id))
        {
            id = GetDeviceId();
        }
        // The Android device ID login is used on every platform, with the operating system and
        // device model sent alongside; with createAccount true an unknown ID creates a new
        // account.
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
        {
            AndroidDeviceId = id,
            OS = SystemInfo.operatingSystem,
            AndroidDevice = SystemInfo.deviceModel,
            CreateAccount = createAccount
        };

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, result => SuccessLoginHandler(result, onSuccess), error => ErrorLoginHander(error, onError));
    }

    static void SuccessLoginHandler(LoginResult result, Action<string> callback)
    {
        // State is updated before the callback runs, so code in the callback sees LoggedIn as true
        // and the new UserId.
        UserId = result.PlayFabId;
        Logger.SetUserId(UserId);
        LoggedIn = true;
        Debug.Log("Got PlayFabID: " + UserId);
        if (result.NewlyCreated)
        {
            Debug.Log("(new account)");
        }
        else
        {
            Debug.Log("(existing account)");
        }

        if (callback != null)
        {
            callback(UserId);
        }
    }

    static void ErrorLoginHander(PlayFabError error, Action<PlayFabError> callback)
    {
        // A failed login clears both the flag and the user id, so the next TryLogin attempts to
        // log in again.
        LoggedIn = false;
        UserId = string.Empty;
        Debug.Log("Error logging in player with custom ID:");
        Debug.Log(error.ErrorMessage);
        if (callback != null)
        {
            callback(error);
        }
    }

    static string GenerateAnonymousUserId()
    {
        // Produces "anonymous_" followed by a new GUID in its default hyphenated form.
        return "anonymous_" + Guid.NewGuid();
    }
}
