/*
 * Lazy singleton that stores byte payloads as files under a data folder in persistentDataPath,
 * with a JSON map from key to version next to that folder. WebDataLoader compares CachedVersion
 * with a manifest hash to choose between cached bytes and a fresh download, and stores new
 * downloads through Cache. Every Cache call rewrites the item file and then the whole map file.
 * Load reads the map once, when Instance is first used. The generic overloads serialize objects to
 * UTF-8 text around the byte methods.
 */
using System.Collections.Generic;
using System.IO;
using PlayFab.Json;
using Core.Serialization;
using System.Text;
using UnityEngine;

namespace Core.Data
{
    public class DataCache
    {
        /// <summary>
        /// The map file sits directly in persistentDataPath, outside the item folder.
        /// </summary>
        private const string kCacheMapFilename = "data_cachedata.json";
        private const string kCacheFolder = "data";
        private static DataCache _instance;
        /// <summary>
        /// Maps each cached key to its version; Load fills it and leaves it non-null.
        /// </summary>
        private Dictionary<string, int> _cache;

        private DataCache()
        {
        }

        public bool Enabled
        {
            // Always true here; each method still checks it before touching disk.
            get
            {
                return true;
            }
        }

        public static DataCache Instance
        {
            get
            {
                // The map is loaded once, on first access.
                if (_instance == null)
                {
                    _instance = new DataCache();
                    _instance.Load();
                }
                return _instance;
            }
        }

        public void Cache<T>(string key, T obj, int version)
        {
            if (!Enabled)
            {
                UnityEngine.Debug.LogWarning("Cache is disabled!");
                return;
            }
            // Objects pass through the shared serializer to text and then to UTF-8 bytes, and land
            // in the same file store as raw data.
            var str = Serialization.Serialization.Serializer.SerializeToString(obj);
            var data = Encoding.UTF8.GetBytes(str);
            this.Cache(key, data, version); 
        }

        public T CachedData<T>(string key)
        {
            T rep = default(T);
            byte[] data = this.CachedData(key);
            var str = Encoding.UTF8.GetString(data);
            rep = Serialization.Serialization.Serializer.DeSerializeFromString<T>(str);   

            return rep;
        }

        public void Cache(string key, byte[] data, int version)
        {
            if (!Enabled)
            {
                UnityEngine.Debug.LogWarning("Cache is disabled!");
                return;
            }
            string path = GetItemPath(key);
            // The old file is removed before the new bytes are written.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // Creating the item's own parent directory also covers keys that contain subfolders.
            var dir = Path.GetDirectoryName(path);

            if(!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
                fs.Flush();
            }

            // The version is recorded only after the bytes are written, and the map is saved on
            // every call.
            _cache[key] = version;
            Save();
        }

        /// <summary>
        /// Returns null when no file exists; the version map is not consulted here.
        /// </summary>
        public byte[] CachedData(string key)
        {
            if (!Enabled)
            {
                return null;
            }
            string path = GetItemPath(key);
            if (!File.Exists(path))
            {
                return null;
            }

            byte[] data;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                data = ReadFully(fs);
            }

            return data;
        }

        /// <summary>
        /// Deletes the item files and the map file and empties the in-memory map, so CachedVersion
        /// reports -1 for every key afterwards.
        /// </summary>
        public void Cleanup()
        {
            // A key in the map whose file is missing only produces a warning.
            foreach (string key in _cache.Keys)
            {
                string path = GetItemPath(key);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    Debug.LogWarning("Data cache has been not detected!");
                }
            }
            string pathMap = GetMapPath();
            if (File.Exists(pathMap))
            {
                File.Delete(pathMap);
            }
            else
            {
                Debug.LogWarning("Cache data has been not detected!");
            }
            _cache.Clear();
        }

        public int CachedVersion(string key)
        {
            int ver;
            // -1 means not cached; WebDataLoader downloads whenever this differs from the manifest
            // hash.
            if (Enabled && _cache.TryGetValue(key, out ver))
            {
                return ver;
            }
            return -1;
        }

        private void Load()
        {
            string path = GetMapPath();
            if (File.Exists(path))
            {
                // A map file that deserializes to null falls back to an empty map below.
                _cache = Serialization.Serialization.Serializer.DeSerializeFromFile<Dictionary<string, int>>(path);
            }
            if (_cache == null)
            {
                _cache = new Dictionary<string, int>();
            }
        }

        private void Save()
        {
            string path = GetMapPath();
            // Deleted first so the serializer writes a fresh file.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            Serialization.Serialization.Serializer.SerializeToFile(_cache, path, Formatting.Indented, PreserveReferencesHandling.None, System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple);
        }

        private string GetMapPath()
        {
            return Path.Combine(Application.persistentDataPath, kCacheMapFilename);
        }

        private string GetItemPath(string key)
        {
            string path = Path.Combine(Application.persistentDataPath, kCacheFolder);
            // Example: key "cfg" maps to persistentDataPath/data/cfg.
            return Path.Combine(path, key);
        }

        private static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks until Read returns 0, so the stream length does not need to
            // be known.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
