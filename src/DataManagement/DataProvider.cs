/*
 * Root of the provider hierarchy: defines the string-based error callback and applies the shared
 * PlayFab request timeout whenever any provider is constructed. It also runs plain WWW requests as
 * coroutines on a shared MonoBehaviour. ExecuteRequest starts a coroutine that polls the request
 * each frame until it finishes or times out. The coroutine then reports one of three outcomes:
 * timeout, error or success.
 */
using JetBrains.Annotations;
using System.Collections;
using UnityEngine;

namespace DataManagement
{
    public abstract class DataProvider
    {
        /// <summary>
        /// DataProvider default array returned callback
        /// </summary>
        /// <param name="errorMessage">Error description</param>
        public delegate void ErrorResultHandler(string errorMessage);

        public DataProvider()
        {
            // A global PlayFab setting: every provider instance reapplies the same value on
            // construction.
            PlayFab.PlayFabSettings.RequestTimeout = GameConstants.Network.RequestTimeout;
        }

        private static MonoBehaviour _coroutinesExecutor = null;
        /// <summary>
        /// Provides MonoBehaviour to start Coroutines
        /// </summary>
        protected static MonoBehaviour CoroutinesExecutor
        {
            get 
            {
                // Resolved lazily from the Director singleton and cached; Unity's null check also
                // re-resolves it if the cached object has been destroyed.
                if (_coroutinesExecutor == null)
                {
                    _coroutinesExecutor = MonoSingleton<Director>.Instance;
                }
                return _coroutinesExecutor;
            }
        }
        public static void ExecuteRequest(string url, WWWForm form, System.Action<WWW> successCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            CoroutinesExecutor.StartCoroutine(ExecuteRequestCoroutine(url, form, successCallback, errorCallback));
        }
        private static IEnumerator ExecuteRequestCoroutine(string url, WWWForm form, System.Action<WWW> successCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            WWW webRequest;
            // With a form the WWW sends a POST with those fields; without one it is a GET.
            if (form != null)
            {
                webRequest = new WWW(url, form);
            }
            else
            {
                webRequest = new WWW(url);
            }

            // One frame is yielded before the timer starts.
            yield return null;

            float timer = 0f;
            while (!webRequest.isDone && timer < GameConstants.Network.RequestTimeout)
            {
                // Time.deltaTime is scaled game time, so the timeout advances in game time and
                // stalls while timeScale is 0.
                timer += Time.deltaTime;
                yield return null;
            }

            if (!webRequest.isDone)
            {
                // A request still running at the timeout is disposed and reported with its URL.
                webRequest.Dispose();
                if (errorCallback != null)
                {
                    errorCallback("Request " + url + " timed out");
                }
            }
            else
            {
                // A finished request with a non-empty error string goes to errorCallback;
                // otherwise the WWW object itself is handed to successCallback.
                if (!string.IsNullOrEmpty(webRequest.error))
                {
                    if (errorCallback != null)
                    {
                        errorCallback(webRequest.error);
                    }
                }
                else
                {
                    if (successCallback != null)
                    {
                        successCallback(webRequest);
                    }
                }
            }
        }
    }
}
