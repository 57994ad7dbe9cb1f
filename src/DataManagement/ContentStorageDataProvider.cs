/*
 * Base for key-addressed content stores: derived classes implement Get, Set and Remove by key
 * using the protected helpers here. Every helper except PutFile first runs TryLogin and only then
 * calls the PlayFab content API. Login errors and API errors both go through HandleError, so
 * callers only see a message string. PutFile is a blocking HTTP PUT of raw bytes to a URL such as
 * the one GetUploadURL returns. Upload URLs, content listing and deletion use the admin API, while
 * download URLs use the client API.
 */
using System.Collections.Generic;
using PlayFab.AdminModels;
using PlayFab.ClientModels;
using System.Net;
using System.IO;
using System;
using PlayFab;
using Core.Serialization;

namespace DataManagement
{
    /// <summary>
    /// Represents virtual file system, stores files in associated storage.
    /// Uses PlayFab Content Service to store content and generate content path.
    /// </summary>
    public abstract class ContentStorageDataProvider<T> : PlayFabDataProvider<T> where T : class
    {
        /// <summary>
        /// Derived classes define how a key maps to a stored file; the callbacks follow the same
        /// success/error convention as the helpers below.
        /// </summary>
        public abstract void Get(string key, SuccessResultHandler resultCallback, ErrorResultHandler errorCallback);
        public abstract void Set(string key, byte[] payload, MimeType mimeType, Action resultCallback, ErrorResultHandler errorCallback);
        public abstract void Remove(string key, Action resultCallback, ErrorResultHandler errorCallback);

        protected void GetUploadURL(string path, MimeType mimeType, Action<string> urlResultCallback, ErrorResultHandler errorCallback)
        {
            // The content type is built from the same MimeTypeResolver mapping that PutFile uses,
            // so the upload URL request and the later PUT name the same type.
            var request = new GetContentUploadUrlRequest
            {
                Key = path,
                ContentType = MimeTypeResolver.GetMimeTypeString(mimeType)
            };

            // The request is built before login, so it is fixed at call time regardless of how
            // long login takes.
            TryLogin((loggedIn, loginError) =>
                {
                    if (loggedIn)
                    {
                        PlayFabAdminAPI.GetContentUploadUrl(request,
                           uploadUrlResult =>
                           {
                               UnityEngine.Debug.Log("Upload URL: " + uploadUrlResult.URL);

                               if (urlResultCallback != null)
                               {
                                   // Only the URL string is passed on, not the whole result
                                   // object.
                                   urlResultCallback(uploadUrlResult.URL);
                               }
                           },
                           error =>
                           {
                               HandleError(error, errorCallback);
                           });
                    }
                    else
                    {
                        HandleError(loginError, errorCallback);
                    }
                });
        }

        /// <summary>
        /// Only content whose key starts with prefix is listed; the caller receives the service's
        /// Contents list as is.
        /// </summary>
        protected void GetContentList(string prefix, Action<List<ContentInfo>> contentResult, ErrorResultHandler errorCallback)
        {
            var request = new GetContentListRequest
            {
                Prefix = prefix
            };

            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    PlayFabAdminAPI.GetContentList(request,
                        contentListResult =>
                        {
                            if (contentResult != null)
                            {
                                contentResult(contentListResult.Contents);
                            }
                        },
                        error =>
                        {
                            HandleError(error, errorCallback);
                        });
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }

        /// <summary>
        /// Runs synchronously: GetRequestStream and GetResponse block the calling thread until the
        /// upload finishes.
        /// </summary>
        protected void PutFile(string putURL, byte[] payload, MimeType mimeType, Action successCallback, ErrorResultHandler errorCallback)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(putURL);
            httpWebRequest.Method = "PUT";
            httpWebRequest.ContentType = MimeTypeResolver.GetMimeTypeString(mimeType);

            // Only a non-null payload is written; a null payload logs a warning and returns before
            // any response is read.
            if (payload != null)
            {
                Stream requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(payload, 0, payload.Length);
                requestStream.Close();
            }
            else
            {
                UnityEngine.Debug.LogWarning(string.Format("ERROR: Byte arrry was empty or null"));
                return;
            }

            UnityEngine.Debug.Log("Starting HTTP PUT...");

            HttpWebResponse httpWebResponse;
            // GetResponse throws WebException for non-success HTTP statuses; catching it keeps
            // that response so its status can be reported below.
            try
            {
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // Failures with no HTTP response, such as connection errors, are rethrown to the
                // caller instead of reaching errorCallback.
                if (!(ex.Response is HttpWebResponse))
                {
                    throw;
                }
                httpWebResponse = (HttpWebResponse)ex.Response;
            }
            // Only 200 OK counts as success; any other status, including other 2xx codes, goes to
            // the error branch with status and description in the message.
            if (httpWebResponse.StatusCode == HttpStatusCode.OK)
            {
                UnityEngine.Debug.Log("...HTTP PUT Successful");
                if (successCallback != null)
                {
                    successCallback();
                }
            }
            else
            {
                var logMessage = string.Format("ERROR: [{0}] -- {1}", httpWebResponse.StatusCode, httpWebResponse.StatusDescription);
                UnityEngine.Debug.LogWarning(logMessage);
                if (errorCallback != null)
                {
                    errorCallback(logMessage);
                }
            }
            // The response is closed only after the callbacks have run.
            httpWebResponse.Close();
        }

        protected void GetDownloadFileURL(string path, Action<string> urlResultCallback, ErrorResultHandler errorCallback)
        {
            // Unlike the other helpers, this request type and call come from the client API.
            var request = new GetContentDownloadUrlRequest();
            request.Key = path;

            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    PlayFabClientAPI.GetContentDownloadUrl(request,
                        (result) =>
                        {
                            if (urlResultCallback != null)
                            {
                                urlResultCallback(result.URL);
                            }
                        },
                        (error) =>
                        {
                            HandleError(error, errorCallback);
                        });
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }

        /// <summary>
        /// Removes the stored content for path; success and failure are reported asynchronously
        /// after login and the service call.
        /// </summary>
        protected void DeleteFile(string path, Action successCallback, ErrorResultHandler errorCallback)
        {
            var request = new DeleteContentRequest
            {
                Key = path
            };

            TryLogin((loggedIn, loginError) =>
            {
                if (loggedIn)
                {
                    PlayFabAdminAPI.DeleteContent(request,
                            result =>
                            {
                                if (successCallback != null)
                                {
                                    successCallback();
                                }
                            },
                            error =>
                            {
                                HandleError(error, errorCallback);
                            });
                }
                else
                {
                    HandleError(loginError, errorCallback);
                }
            });
        }
    }
}
