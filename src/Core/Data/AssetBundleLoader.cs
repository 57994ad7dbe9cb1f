/*
 * Gets an asset bundle's bytes through WebDataLoader, from the cache or a download. It then loads
 * the bundle from memory and wraps the asset named by the resource key in an RUObject that unloads
 * it on dispose. Disposing the loader unloads the bundle but not assets already taken from it.
 */
using Core.Data.Model;
using UnityEngine;

namespace Core.Data
{
    public class AssetBundleLoader : WebDataLoader
    {
        AssetBundle _assetBundle;

        public AssetBundleLoader(ResourceData data) : base(data)
        {
        }

        public override bool IsDone()
        {
            bool done = base.IsDone();
            if (done)
            {
                if (_data != null)
                {
                    // The bundle is built once and reused, because IsDone can be polled again
                    // after it first reports true.
                    if (_assetBundle == null)
                        _assetBundle = AssetBundle.LoadFromMemory(_data);

                    string assetName = _resourceData.Key;
                    try
                    {
                        TheResource = RUObject.Create(_resourceData.Key, _assetBundle, assetName);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex.Message + ": " + assetName);
                        throw;
                    }

                    // A missing asset makes IsDone return false, so a coroutine yielding on this
                    // loader keeps waiting.
                    if (TheResource == null)
                    {
                        Logger.Error.Log("Can't load " + assetName);
                        return false;
                    }
                }
               
                // Also reached when the download failed or stalled, with TheResource left unset.
                return true;
            }

            return false;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            if (null != _assetBundle)
            {
                // Unload(false) releases the bundle while leaving assets already loaded from it
                // alive.
                _assetBundle.Unload(false);
                _assetBundle = null;
            }
        }
    }
}
