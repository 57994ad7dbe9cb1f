using UnityEngine;

namespace TextureManagement
{
    public interface ITextureBlenderManager
    {
        /// <summary>
        /// Returns a sprite named after data.Key. With cache, the sprite is kept and returned again
        /// for the same key.
        /// </summary>
        Sprite FetchSprite(ISourceTexturesData data, bool cache = false);
    }
}
