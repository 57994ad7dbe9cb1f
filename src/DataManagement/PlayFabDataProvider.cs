/*
 * Generic base for PlayFab-backed providers: adds a result callback typed to T and a data cache
 * created through an overridable factory. It provides TryLogin, which gates every service call on
 * a PlayFab login, and HandleError, which logs a PlayFab error and forwards its message. TryLogin
 * calls back immediately when already logged in; otherwise it logs in with the device ID first.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using Core.Serialization;

namespace DataManagement
{
    public abstract class PlayFabDataProvider<T> : DataProvider where T : class
    {

        public PlayFabDataProvider()
        {
            // CreateDataCache is virtual and called from the constructor, so an override runs
            // before the derived class's constructor body and cannot rely on that class's fields.
            _cache = CreateDataCache();
        }

        /// <summary>
        /// Default array returned callback
        /// </summary>
        public delegate void SuccessResultHandler(T result);
        protected DataCache<T> _cache;

        /// <summary>
        /// Create DataCache. Might be overriden in derrived classes
        /// </summary>
        /// <returns></returns>
        protected virtual DataCache<T> CreateDataCache()
        {
            return new DataCache<T>();
        }

        /// <summary>
        /// Triggered if login is not needed or execution result should be passed after login
        /// </summary>
        protected void TryLogin(Action<bool, PlayFabError> loggedIn)
        {
            // Reading LoggedIn also resets state if the environment's game ID changed, which
            // forces a fresh login here.
            if (!PlayFabLoginManager.LoggedIn)
            {
                Action<string> success = (id) =>
                {
                    if (loggedIn != null)
                    {
                        loggedIn(true, null);
                    }
                };
                Action<PlayFabError> error = (PlayFabError playFabError) =>
                {
                    if (loggedIn != null)
                    {
                        loggedIn(false, playFabError);
                    }
                };
                // An empty id makes the login manager use the stored device ID; true allows
                // creating an account for an unknown device.
                PlayFabLoginManager.Login(string.Empty, true, success, error);
            }
            else
            {
                if (loggedIn != null)
                {
                    loggedIn(true, null);
                }
            }
        }

        protected void HandleError(PlayFabError error, ErrorResultHandler errorCallback)
        {
            // With no PlayFabError a fixed fallback text is logged and forwarded instead.
            var message = error != null ? error.ErrorMessage : "ContentStorageDataProvider.Error";
            UnityEngine.Debug.LogError(message);
            if (errorCallback != null)
            {
                errorCallback(message);
            }
        }
    }

    public class DataCache<T>
    {
        public DataCache()
        {
        }
    }
}
