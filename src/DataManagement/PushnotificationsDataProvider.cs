/*
 * Handles push notifications through two backends. The first is an HTTP service at the
 * environment's backend URL, which records PlayFab ids and returns them in pages. The second is
 * the PlayFab server API, which sends a notification to one player after a login. Each method
 * reports through optional success and error callbacks.
 */
using System;
using System.Collections.Generic;
using Core.Serialization;
using PlayFab;
using PlayFab.ServerModels;
using UnityEngine;

namespace DataManagement
{
    public class PushNotificationsDataProvider : PlayFabDataProvider<object>
    {
        private readonly string _Domain;

        public PushNotificationsDataProvider()
        {
            // The backend URL is read once, here, so later changes to the environment do not
            // affect this instance.
            _Domain = ApplicationEntity.Environment.BackendUrl;
        }

        public void RegisterPlayFabId(string id, Action successCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            var url = _Domain + "/user";
            var form = new WWWForm();
            form.AddField("playfab_id", id);
            // The response body is ignored; any answer that ExecuteRequest treats as success
            // counts as registered.
            Action<WWW> successCallbackHadler = response => { if (successCallback != null) successCallback(); };
            ExecuteRequest(url, form, successCallbackHadler, errorCallback);
        }

        public void GetAllPlayFabIds(int page = -1, Action<List<string>, int> successCallback = null, DataProvider.ErrorResultHandler errorCallback = null)
        {
            var url = _Domain + "/users";
            // A negative page, the default, requests /users with no page segment, while page 2
            // requests /users/2.
            if (page >= 0) url += "/" + page;
            Action<WWW> successCallbackHandler =
                response =>
                {
                    // Deserialization exceptions and a null result both reach errorCallback
                    // instead of escaping the callback.
                    try
                    {
                        var data = Serialization.Serializer.DeSerializeFromString<PlayFabUsersDataResponse>(response.text);
                        if (data != null)
                        {
                            if (successCallback != null) successCallback(data.data, data.total_pages);
                        }
                        else
                        {
                            if (errorCallback != null) errorCallback("No data recieved");
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                            errorCallback(e.Message);
                    }
                };
            ExecuteRequest(url, null, successCallbackHandler, errorCallback);
        }

        public void SendPushNotification(string playFabId, string subject, string message, Action successCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            var request = new SendPushNotificationRequest
            {
                Recipient = playFabId,
                Subject = subject,
                Message = message
            };
            // Sending needs a logged-in server session, so the request is sent only after TryLogin
            // succeeds. A failed login goes through the same HandleError path as a failed send.
            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    PlayFabServerAPI.SendPushNotification(request, result =>
                    {
                        if (successCallback != null) successCallback();
                    }, pushError =>
                    {
                        HandleError(pushError, errorCallback);
                    }, null);
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }

        /// <summary>
        /// This is the shape of a /users reply: data holds the ids of one page, and total_pages
        /// gives the page count for further calls.
        /// </summary>
        public class PlayFabUsersDataResponse
        {
            public string status { get; set; }
            public List<string> data { get; set; }
            public int total_pages { get; set; }
        }
    }
}
