/*
 * Turns downloaded or cached bytes into an AudioClip through AudioUtils, names it after the
 * resource key, and wraps it in an RUObject that destroys the clip on dispose; with no bytes it
 * completes without a resource.
 */
using Core.Data.Model;

using UnityEngine;

namespace Core.Data
{
    public class AudioAssetLoader : WebDataLoader
    {
        public AudioAssetLoader(ResourceData data) : base(data)
        {
        }

        public override bool IsDone()
        {
            bool done = base.IsDone();
            if (done)
            {
                if (_data != null)
                {
                    AudioClip clip = AudioUtils.CreateAudioClip(_data);
                    clip.name = _resourceData.Key;
                    TheResource = RUObject.Create(_resourceData.Key, clip);
                }
                
                return true;
            }

            return false;
        }
    }
}
