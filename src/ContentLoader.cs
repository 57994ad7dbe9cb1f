/*
 * Loads the game's resources at startup and decides which resource manifest to use. Load first
 * reads the bundled local manifest, then, unless local data is forced, asks for the latest content
 * version and downloads its manifest, falling back first to a cached manifest and then to the
 * local one. Resources whose key and hash match the local manifest are taken from it, and the rest
 * from the remote entries. A failed load offers a retry and finally falls back to the local
 * manifest. The small coroutines wrap callback-based providers by polling a finished flag each
 * frame, and _dlcPrefix, set in Load, is shared with the download URL helpers.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentLoader
{
    /// <summary>
    /// Resources path of the bundled manifest, loaded as a TextAsset.
    /// </summary>
    const string kLocalManifestPath = "DataManagement/loc_manifest";
    /// <summary>
    /// DataCache key under which the last used manifest is stored with cache version 0.
    /// </summary>
    const string kCachedManifestKey = "latest_manifest_123";
    const string kDlcManifestName = "dlc_manifest.json";
    
    Core.Data.ResourceLoadingContorller _loadingController;
    readonly DataManagement.ContentVersionDataProvider _versionDataProvider;
    readonly DataManagement.DownloadableContentDataProvider _downloadableContentDataProvider;
    Core.Data.Model.ResourceManifest _manifest;
    /// <summary>
    /// Manifest bundled with the build; it is the baseline for hash comparison and the final
    /// fallback.
    /// </summary>
    Core.Data.Model.ResourceManifest _zero_manifest;
    bool _forceLocal;
    int _appVersion;
    RuntimePlatform _platform;
    /// <summary>
    /// Remote folder for this platform; it ends with Content/ after Load has built the manifest
    /// URL.
    /// </summary>
    string _dlcPrefix;

    LoadingFailedAlertController _messageBoxController;

    public ContentLoader(int appVersion, bool forceLocal, RuntimePlatform platform)
    {
        _forceLocal = forceLocal;
        _appVersion = appVersion;
        _platform = platform;

        _versionDataProvider = new DataManagement.ContentVersionDataProvider();
        _loadingController = new Core.Data.ResourceLoadingContorller();
        _downloadableContentDataProvider = new DataManagement.DownloadableContentDataProvider();
    }

    public int ManifestVersion
    {
        get
        {
            // Stays -1 until a manifest is chosen; this value is passed to AppResources.Init.
            return _manifest == null ? -1 : _manifest.Version;
        }
    }

    /// <summary>
    /// Number of merged resources taken from remote entries because no local entry had the same key
    /// and hash; InitState reads it after loading.
    /// </summary>
    public int OriginResourcesCount { get; private set; }

    public IEnumerator Load(Action<float> progressCallback, Action<bool> finishCallback)
    {
        OriginResourcesCount = 0;
        _zero_manifest = LoadLocalManifest();
        // Without the bundled manifest there is no baseline or fallback, so loading stops and
        // reports false.
        if (_zero_manifest == null)
        {
            _loadingController.Dispose();
            if(finishCallback != null)
                finishCallback(false);
            yield break;
        }
        Dictionary<string, Core.Data.Model.ResourceData> zeroResources = null;

        // Keyed by resource Key; ToDictionary throws on duplicate keys in the local manifest.
        zeroResources = _zero_manifest.Resources.ToDictionary(r => r.Key, r => r);

        bool succeed = false;
        bool retry = false;

        if(progressCallback != null)
            progressCallback(0);

        if (_forceLocal)
            _manifest = _zero_manifest;

        DataManagement.VersionData versionData = null;

        if (_manifest == null)
        {
            DataManagement.ContentVersionsData versionsData = null;
            retry = false;

            do
            {
                yield return new CustomYield(LoadVersionsData(
                    (DataManagement.ContentVersionsData data) => { versionsData = data; }));
            } while(versionsData == null && retry);

            if (versionsData != null)
                versionData = versionsData.GetLatestVersionForPlatform(_platform, _appVersion);
        }

        if (versionData != null && _manifest == null)
        {
            // Example: prefix p/ on Android gives the manifest URL p/Android/dlc_manifest.json,
            // and resource paths are then built under p/Android/Content/.
            _dlcPrefix = versionData.ContentKeyPrefix + _platform + "/";
            string dlcManifestUrl = _dlcPrefix + kDlcManifestName;
            _dlcPrefix = _dlcPrefix + "Content/";

            retry = false;

            do
            {
                yield return new CustomYield(
                    LoadDlcManifest(dlcManifestUrl, zeroResources, (Core.Data.Model.ResourceManifest m) => { _manifest = m; }));
            } while(_manifest == null && retry);
        }


        // Reached when local data is not forced but no versions data, no matching version or no
        // valid remote manifest was obtained.
        if(_manifest == null)
            _manifest = LoadCachedManifest();

        if(_manifest == null)
            _manifest = _zero_manifest;

        succeed = false;
        retry = false;
        do
        {
            yield return new CustomYield(
                LoadResourcesCoroutine(_manifest.Resources, zeroResources, progressCallback, (bool success) => { succeed = success; }));

            // The alert's answer sets retry; declining ends the loop with succeed still false.
            if (!succeed)
            {
                yield return new CustomYield(ShowMessageBox((bool result) => { retry = result; }));
            }
        }
        while (!succeed && retry);

        // Last resort: the bundled manifest is loaded as is, with null zeroResources, so no
        // merging or origin counting happens.
        if (!succeed)
        {
            _manifest = _zero_manifest;
            yield return new CustomYield(
                LoadResourcesCoroutine(_manifest.Resources, null, progressCallback, (bool success) => { succeed = success; }));
        }

        if(succeed)
        { 
            // Loaded resources are registered only after success, under the chosen manifest's
            // version.
            MonoSingleton<Core.Data.AppResources>.Instance.Init(ManifestVersion);
            var rm = MonoSingleton<Core.Data.AppResources>.Instance.ResourceManager;
            foreach(var resource in _loadingController.LoadedResources)
            {
                rm.Register(resource);
            }
        }

        _loadingController.Dispose();

        // Caches whichever manifest was finally used, including the bundled one after a fallback.
        if (_manifest != null)
            CacheManifest(_manifest);

        if(finishCallback != null)
            finishCallback(succeed);
    }

    IEnumerator LoadVersionsData(Action<DataManagement.ContentVersionsData> callback)
    {
        DataManagement.ContentVersionsData result = null;
        bool finished = false;

        _versionDataProvider.Get((DataManagement.ContentVersionsData data) =>
        {
            result = data;
            finished = true;
        },
        (string message) =>
        {
            finished = true;
            Logger.Error.Log(message);
        });

        // Polls each frame until the provider calls either callback; on error the result stays
        // null.
        while(!finished)
            yield return null;

        if(callback != null)
            callback(result);
    }

    IEnumerator LoadResourcesCoroutine(List<Core.Data.Model.ResourceData> originResources, Dictionary<string, Core.Data.Model.ResourceData> zeroResources,
        Action<float> progressCallback, Action<bool> callback)
    {
         
        List<Core.Data.Model.ResourceData> merged;

        if(zeroResources != null)
        {
            merged = new List<Core.Data.Model.ResourceData>(originResources.Count);
            for(int i = 0; i < originResources.Count; i++)
            {
                var originRes = originResources[i];
                Core.Data.Model.ResourceData zeroRes = null;
                // Both key and hash must match for the local copy to replace the remote entry.
                // Example: a remote entry whose key exists locally with a different hash is kept
                // remote and counted.
                if(zeroResources.TryGetValue(originRes.Key, out zeroRes) && zeroRes.Hash == originRes.Hash)
                    merged.Add(zeroRes);
                else
                {
                    OriginResourcesCount++;
                    merged.Add(originRes);
                }
            }
        }
        else
            merged = originResources;

        _loadingController.Start(merged);

        // Update returns true once loading has finished; progress is reported only while it is
        // still running.
        while(!_loadingController.Update())
        {
            if(progressCallback != null)
            {
                float progress = _loadingController.Progress;
                progressCallback(progress);
            }

            yield return null;
        }

        // A single failed resource makes the whole attempt fail.
        bool isSuccess = _loadingController.FailureCount == 0;

        if(callback != null)
            callback(isSuccess);
    }

    Core.Data.Model.ResourceManifest LoadLocalManifest()
    {
        Core.Data.Model.ResourceManifest result = null;
        var localManifest = Resources.Load(kLocalManifestPath, typeof(TextAsset)) as TextAsset;
        // A missing asset leaves the result null; a parse error is logged and also yields null.
        try
        {
            if(null != localManifest)
                result = Core.Serialization.Serialization.Serializer.DeSerializeFromString<Core.Data.Model.ResourceManifest>(localManifest.text);
        }
        catch(Exception e)
        {
            var ex = new DrasaVoLogicException("Cannot parse local manifest", e);
            Logger.LogException(ex);
        }
        return result;
    }

    IEnumerator LoadDlcManifest(string dlcManifestUrl, Dictionary<string, Core.Data.Model.ResourceData> filter, Action<Core.Data.Model.ResourceManifest> callback)
    {
        Core.Data.Model.ResourceManifest result = null;
        string url = string.Empty;
        bool finished = false;

        _downloadableContentDataProvider.GetDownloadLink(dlcManifestUrl, 
                                                         (string minfestUrl) =>
                                                               {
                                                                     url = minfestUrl;
                                                                     finished = true;
                                                               },
                                                         (string error) =>
                                                                {
                                                                    Logger.Error.Log(error);
                                                                    finished = true;
                                                                });
        while(!finished)
            yield return null;

        // An empty url means the link request failed, so the result stays null.
        if(!string.IsNullOrEmpty(url))
        {
            var www = new WWW(url);

            while (!www.isDone)
                yield return null;

            string res = www.text;

            try
            {
                result = Core.Serialization.Serialization.Serializer.DeSerializeFromString<Core.Data.Model.ResourceManifest>(res);
            }
            catch(Exception e)
            {
                var message = string.Format("Failed to get ResourceManifest by url='{0}'.{1}Server response:{1}{2}",
                                            url, Environment.NewLine, res);
                var ex = new DrasaVoLogicException(message, e);
                Logger.LogException(ex);
            }
        }

        if(result != null)
        {
            // Only entries absent from the local manifest, or with a different hash, need download
            // links; matching entries will be taken from the local manifest.
            var resources = result.Resources.Where(r => !filter.ContainsKey(r.Key) || r.Hash != filter[r.Key].Hash).Select(r => r).ToList();

            yield return new CustomYield(GetDownloadUrls(resources, (bool failed) =>
                    {
                        // One failed link request discards the whole manifest.
                        if(failed)
                            result = null;
                    }));
        }

        if(callback != null)
            callback(result);
    }

    IEnumerator GetDownloadUrls(List<Core.Data.Model.ResourceData> resources, Action<bool> callback)
    {
        int completedRequests = 0;
        bool failed = false;

        foreach(var resourceData in resources)
        {
            SetResourceDownloadUrl(resourceData, () => { completedRequests++; }, () => { completedRequests++; failed = true; });
        }

        // All link requests are started at once; waiting stops when every one has completed or as
        // soon as one fails. An empty list finishes at once with failed set to false.
        while(completedRequests != resources.Count && !failed)
            yield return null;

        if(callback != null)
            callback(failed);
    }

    void SetResourceDownloadUrl(Core.Data.Model.ResourceData resourceData, Action success, Action fail)
    {
        // Spaces become underscores before URI escaping; for example, a Value of ui/main menu.png
        // becomes the prefix plus ui/main_menu.png.
        var path = Uri.EscapeUriString(_dlcPrefix + resourceData.Value.Replace(" ", "_"));

        _downloadableContentDataProvider.GetDownloadLink(path,
                (string url) =>
                     {
                        // Stores the resolved URL in the entry's FullPath.
                        resourceData.FullPath = url;

                        if (success != null)
                            success();
                     },

                (string error) =>
                     {
                        Logger.Error.Log(error);

                        if(fail != null)
                            fail();
                     });
    }

    IEnumerator ShowMessageBox(Action<bool> callback)
    {
        bool result = false;

        if(_messageBoxController == null)
            _messageBoxController = new LoadingFailedAlertController(MonoSingleton<WindowsPool>.Instance);

        bool finished = false;
        // The first action closes without retry; the second requests a retry.
        _messageBoxController.ShowAlert(() =>
        {
            finished = true;
        },
                                        () =>
        {
            result = true;
            finished = true;
        });

        while(!finished)
            yield return null;

        if(callback != null)
            callback(result);
    }


    #region manifest cache

    Core.Data.Model.ResourceManifest LoadCachedManifest()
    {
        // Accepts the cache only when its version is 0, as written by CacheManifest, and the
        // manifest version equals the app version.
        if(Core.Data.DataCache.Instance.CachedVersion(kCachedManifestKey) == 0)
        {
            var cachedManifest = Core.Data.DataCache.Instance.CachedData<Core.Data.Model.ResourceManifest>(kCachedManifestKey);
            if(cachedManifest != null && ApplicationEntity.Settings.AppVersion == cachedManifest.Version)
                return cachedManifest;
        }
        return null;
    }

    void CacheManifest(Core.Data.Model.ResourceManifest manifest)
    {
        Core.Data.DataCache.Instance.Cache<Core.Data.Model.ResourceManifest>(kCachedManifestKey, manifest, 0);
    }

    #endregion
}
