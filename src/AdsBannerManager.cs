using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class AdsBannerManager : MonoSingleton<AdsBannerManager>
{
    private const string FileName = "bannersCacheData.txt";
    private const string BanersFolder = "banners/";

    /// <summary>
    /// Image URL to expiry time, compared against DateTime.UtcNow. A key is added only after its
    /// PNG has been written.
    /// </summary>
    private Dictionary<string, DateTime> _dictUrlDates;
    public event Action<string, Texture2D> OnBannerLoadSuccess;
    public event Action<string, string> OnBannerLoadFailed;

    public AdsBannerManager() { }
    public override void Init()
    {
        _dictUrlDates = new Dictionary<string, DateTime>();
        Load();
    }

    /// <summary>
    /// Purging runs first, so an expired URL falls through to the web branch. For example, an entry
    /// dated yesterday is removed along with its file, and the image is downloaded again and
    /// re-cached with the new expDate.
    /// </summary>
    public static void LoadImage(string imgURL, DateTime expDate)
    {
        Instance.UpdateCache();
        if (Instance._dictUrlDates.ContainsKey(imgURL))
        {
            Instance.UdpateDate(imgURL, expDate);
            Instance.LoadImageFromCache(imgURL, expDate);
        }
        else
        {
            Instance.LoadImageFromWeb(imgURL, expDate);
        }
    }

    /// <summary>
    /// Only touches URLs already cached, and writes the file only when the date actually differs,
    /// so repeated loads with the same date cause no disk writes.
    /// </summary>
    private void UdpateDate(string imgURL, DateTime newExpDate)
    {
        if (_dictUrlDates.ContainsKey(imgURL))
        {
            if (_dictUrlDates[imgURL] != newExpDate)
            {
                _dictUrlDates[imgURL] = newExpDate;
                Save();
            }
        }
    }

    private void UpdateCache()
    {
        // Keys are collected first because removing entries while enumerating the dictionary would
        // invalidate the foreach.
        var keysListToRemove = new List<string>();
        foreach (var kvp in _dictUrlDates)
        {
            if (kvp.Value < DateTime.UtcNow)
            {
                keysListToRemove.Add(kvp.Key);
            }
        }
        if (keysListToRemove.Count > 0)
        {
            for (int i = 0; i < keysListToRemove.Count; i++)
            {
                RemoveImageFromCache(keysListToRemove[i]);
            }
            // One save after all removals rather than one per entry.
            Save();
        }
    }

    private void Save()
    {
        string filePath = FileUtilities.CombinePathes(Application.persistentDataPath, FileName);
        string jsonDict = PlayFab.Json.JsonConvert.SerializeObject(_dictUrlDates, PlayFab.Json.Formatting.None,
                            new PlayFab.Json.JsonSerializerSettings { TypeNameHandling = PlayFab.Json.TypeNameHandling.Auto });

        DataWriter.WriteTextInFile(jsonDict, filePath);
    }

    private void Load()
    {
        string filePath = FileUtilities.CombinePathes(Application.persistentDataPath, FileName);
        if (FileUtilities.IsFileExist(filePath))
        {
            string textDict = DataWriter.ReadTextFromFile(filePath);
            // An empty file leaves the empty map that Init created.
            if (textDict != string.Empty)
            {
                _dictUrlDates = PlayFab.Json.JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(textDict,
                                new PlayFab.Json.JsonSerializerSettings { TypeNameHandling = PlayFab.Json.TypeNameHandling.Auto });
                // Drops entries that expired while the app was not running.
                UpdateCache();
            }
        }
    }

    private void AddImageToCache(string imgURL, DateTime expDate, Texture2D texture)
    {
        string bannersFolder = FileUtilities.CombinePathes(Application.persistentDataPath, BanersFolder);
        // Hashing the URL gives a stable file name, so the same URL always maps to the same file,
        // which RemoveImageFromCache and LoadImageFromCache rebuild the same way.
        string file = FileUtilities.CombinePathes(bannersFolder, imgURL.Md5Sum());

        if (!FileUtilities.IsDirectoryExist(bannersFolder))
        {
            System.IO.Directory.CreateDirectory(bannersFolder);
        }

        // Overwrites any earlier file for the same URL.
        System.IO.File.WriteAllBytes(file, texture.EncodeToPNG());
        _dictUrlDates[imgURL] = expDate;
        Save();
    }

    private void RemoveImageFromCache(string imgURL)
    {
        _dictUrlDates.Remove(imgURL);
        string path = FileUtilities.CombinePathes(FileUtilities.CombinePathes(Application.persistentDataPath, BanersFolder), imgURL.Md5Sum());
        FileUtilities.RemoveFile(path);
    }

    private void LoadImageFromCache(string imgURL, DateTime expDate)
    {
        string path = FileUtilities.CombinePathes(FileUtilities.CombinePathes(Application.persistentDataPath, BanersFolder), imgURL.Md5Sum());
        path = "file://" + path;
        StartCoroutine(WWWLoadImage(path, imgURL, expDate, true));
    }

    private void LoadImageFromWeb(string imgURL, DateTime expDate)
    {
        StartCoroutine(WWWLoadImage(imgURL, imgURL, expDate, false));
    }

    /// <summary>
    /// url is where the bytes come from and imgURL is the key reported to listeners. For web loads
    /// they are equal, which is why caching below can use url as the key.
    /// </summary>
    private IEnumerator WWWLoadImage(string url, string imgURL, DateTime expDate, bool fromCache)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                if (!fromCache)
                {
                    AddImageToCache(url, expDate, www.texture);
                }

                var tex = www.texture;
                OnBannerLoadSuccess?.Invoke(imgURL, tex);
                yield break;
            }
        }

        OnBannerLoadFailed?.Invoke(imgURL, www.error);
    }
}
