using Core.Data.Model;
using UnityEngine;
using Core.Data;

namespace Core.Data
{
    public abstract class WebDataLoader : ResourceLoaderBase
    {
        private static readonly float Timeout = GameConstants.Network.RequestTimeout;

        private WWW _www;
        protected byte[] _data;
        private float _lastUpdateTime;
        private float _lastProgerss;

        public WebDataLoader(ResourceData data) : base(data)
        {
            int cachedVersion = DataCache.Instance.CachedVersion(data.Key);
            // Example: cached version 3 with hash 3 reads the file; hash 4, or no cache entry
            // (-1), starts a download.
            if (cachedVersion != data.Hash)
            {
                string url = data.FullPath;
                _www = new WWW(url);
            }
            else
            {
                _data = DataCache.Instance.CachedData(data.Key);
            }

            _lastProgerss = 0;
            _lastUpdateTime = Time.timeSinceLevelLoad;
        }

        public override float Progress
        {
            get { return _www != null ? _www.progress : 1; }
        }

        public override bool IsDone()
        {
            if (_www == null)
            {
                return true;
            }

            if (_www.isDone)
            {
                // Only downloads without an error are stored, with the entry hash as their
                // version.
                if (string.IsNullOrEmpty(_www.error))
                {
                    _data = _www.bytes;
                    DataCache.Instance.Cache(_resourceData.Key, _data, _resourceData.Hash);
                }
                else
                {
                    Debug.LogError(_www.url + " : " + _www.error);
                }
                _www.Dispose();
                _www = null;
                return true;
            }

            // A progress change over 0.0001 resets the stall timer, so Timeout measures time
            // without progress, not total download time.
            if (Mathf.Abs(_www.progress - _lastProgerss) > 0.0001f)
            {
                _lastProgerss = _www.progress;
                _lastUpdateTime = Time.timeSinceLevelLoad;
            }

            // On a stall the request is dropped and the loader reports done, with _data still
            // null.
            if (Time.timeSinceLevelLoad - _lastUpdateTime > Timeout)
            {
                _www.Dispose();
                _www = null;
                return true;
            }

            return false;
        }

        protected override void OnDispose()
        {
            if (_www != null)
            {
                _www.Dispose();
                _www = null;
            }
        }
    }
}
