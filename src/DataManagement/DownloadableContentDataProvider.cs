/*
 * Stores downloadable content in a content storage backend keyed by string. A read first resolves
 * a download URL, then fetches the file and wraps its text in an RString; writes and deletes go
 * straight to the base class. RemoveFolder lists every item under a prefix and starts all removals
 * at once, counting finished and failed ones in variables shared by the closures. Progress is
 * reported as the fraction of finished items, and the final callback fires once, after the last
 * removal answers.
 */
using System;
using System.Collections.Generic;
using Core.Data;
using PlayFab.AdminModels;
using UnityEngine;

namespace DataManagement
{
    public class DownloadableContentDataProvider : ContentStorageDataProvider<Resource>
    {
        public override void Get(string key, SuccessResultHandler resultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            // Two requests run in sequence: the URL lookup, then a plain fetch of that URL. If
            // either fails, errorCallback is called and resultCallback is skipped.
            GetDownloadFileURL(key, url => ExecuteRequest(url, null, www =>
            {
                if (resultCallback != null)
                    resultCallback(new RString(key, www.text));
            }, errorCallback), errorCallback);
        }

        public override void Set(string key, byte[] payload, MimeType mimeType, Action resultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            PutFile(key, payload, mimeType, resultCallback, errorCallback);
        }

        public override void Remove(string key, Action resultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            DeleteFile(key, resultCallback, errorCallback);
        }

        public void GetUploadURL(string fileName, MimeType mimeType, Action<string> urlResultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            base.GetUploadURL(fileName, mimeType, urlResultCallback, errorCallback);
        }

        public void GetContentList(string prefix, Action<List<ContentInfo>> contentResult, DataProvider.ErrorResultHandler errorCallback)
        {
            base.GetContentList(prefix, contentResult, errorCallback);
        }

        public void GetDownloadLink(string key, Action<string> urlResultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            GetDownloadFileURL(key, urlResultCallback, errorCallback);
        }

        /// <summary>
        /// Progress is set to 0 before the list request so the caller sees the operation begin even
        /// while the listing is still pending.
        /// </summary>
        public void RemoveFolder(string prefix, Action<float> progressCallback, Action resultCallback, DataProvider.ErrorResultHandler errorCallback)
        {
            if (progressCallback != null)
            {
                progressCallback(0);
            }

            // This shared completion step reports success only when no removal failed; otherwise
            // the error text gives the counts, e.g. "2 from 5 wasn't removed".
            Action<int, int> onRequestsFinished = (itemsCount, errorsCount) =>
            {
                if (errorsCount == 0)
                {
                    if (resultCallback != null)
                        resultCallback();
                }
                else
                {
                    if (errorCallback != null)
                        errorCallback(errorsCount + " from " + itemsCount + " wasn't removed");
                }
            };

            Action<List<ContentInfo>> contentListCallback = contentInfoList =>
            {
                var itemsCount = contentInfoList.Count;
                var finishedCount = 0;
                var errorsCount = 0;

                // With an empty list no removal callback would ever run, so full progress and
                // success are reported here directly.
                if (contentInfoList.Count == 0)
                {
                    if (progressCallback != null)
                    {
                        progressCallback(1.0f);
                    }
                    onRequestsFinished(itemsCount, errorsCount);
                    return;
                }

                foreach (var contentInfo in contentInfoList)
                {
                    // finishedCount grows on both success and failure, so completion still fires
                    // when some removals fail. For example, with 4 items and one failure, progress
                    // goes 0.25, 0.5, 0.75, 1 and the error reads "1 from 4 wasn't removed".
                    Remove(contentInfo.Key, () =>
                    {
                        finishedCount++;
                        if (progressCallback != null)
                        {
                            progressCallback(finishedCount / (float)itemsCount);
                        }
                        if (finishedCount == itemsCount)
                        {
                            onRequestsFinished(itemsCount, errorsCount);
                        }
                    }, message =>
                    {
                        Debug.LogError(message);
                        finishedCount++;
                        errorsCount++;
                        if (progressCallback != null)
                        {
                            progressCallback(finishedCount / (float)itemsCount);
                        }
                        if (finishedCount == itemsCount)
                        {
                            onRequestsFinished(itemsCount, errorsCount);
                        }
                    });
                }
            };
            // If listing the prefix fails, the error goes straight to errorCallback and no
            // progress beyond 0 is reported.
            base.GetContentList(prefix, contentListCallback, errorCallback);
        }
    }
}
