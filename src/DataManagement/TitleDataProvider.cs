/*
 * Stores a single object of type T under one title-data key. Reads go through the client API and
 * deserialize the stored string; writes serialize the value and go through the server API. The
 * public Get, Set and Delete are virtual wrappers that pass TitleDataKey, and both paths run
 * TryLogin before calling PlayFab.
 */
using System;
using Core.Serialization;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using PlayFab.ServerModels;

namespace DataManagement
{
    public class TitleDataProvider<T> : PlayFabDataProvider<T> where T : class
    {
        /// <summary>
        /// Fixed per instance by the constructor; every Get, Set and Delete uses this one key.
        /// </summary>
        protected string TitleDataKey;

        public TitleDataProvider(string titleDataKey)
        {
            TitleDataKey = titleDataKey;
        }

        public virtual void Get(SuccessResultHandler result, ErrorResultHandler error)
        {
            GetTitleData(TitleDataKey, result, error);
        }

        public virtual void Set(T value, Action result, ErrorResultHandler error)
        {
            SetTitleData(TitleDataKey, value, result, error);
        }

        public virtual void Delete(Action result, ErrorResultHandler error)
        {
            // Delete writes whatever the serializer produces for null rather than removing the key
            // through a separate call.
            Set(null, result, error);
        }

        protected virtual void GetTitleData(string titleKey, SuccessResultHandler resultCallback, ErrorResultHandler errorCallback)
        {
            // Fully qualified because the client and server model namespaces are both imported;
            // only this one key is requested.
            PlayFab.ClientModels.GetTitleDataRequest getRequest = new PlayFab.ClientModels.GetTitleDataRequest
            {
                Keys = new List<string> { titleKey }
            };

            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    PlayFabClientAPI.GetTitleData(
                        getRequest,
                        (requestResult) => { HandleGetSuccess(requestResult, titleKey, resultCallback); },
                        (requestError) => { HandleError(requestError, errorCallback); }
                    );
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }

        protected virtual void SetTitleData(string titleKey, T value, Action successCallback, ErrorResultHandler errorCallback)
        {
            SetTitleDataRequest updateRequest = new SetTitleDataRequest();
            updateRequest.Key = titleKey;
            // The value is serialized immediately, before login, so changes to it after Set is
            // called do not reach the stored data.
            updateRequest.Value = Serialization.Serializer.SerializeToString(value);

            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    // Writes go through the server API, unlike reads, which use the client API.
                    PlayFabServerAPI.SetTitleData(
                        updateRequest,
                        (requestResult) =>
                        {
                            UnityEngine.Debug.Log("Set titleData successful");
                            if (successCallback != null)
                            {
                                successCallback();
                            }
                        },
                        (requestError) =>
                        {
                            HandleError(requestError, errorCallback);
                        });
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }

        void HandleGetSuccess(PlayFab.ClientModels.GetTitleDataResult requestResult, string titleKey, SuccessResultHandler callback)
        {
            string data;
            T result = null;
            // A missing key yields a null result rather than an error; callers such as the content
            // version provider treat null as "no data yet".
            if (requestResult.Data.TryGetValue(titleKey, out data))
            {
                result = Serialization.Serializer.DeSerializeFromString<T>(data);
            }

            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
