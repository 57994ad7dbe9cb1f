/*
 * Gives each key a new texture sized to fit every blend target's sprite plus the absolute value of
 * its offset, with one sprite covering the whole texture. With cache set, the sprite is kept by
 * key and reused while it exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TextureManagement.Generation
{
    /// <summary>
    /// Blends each sprite into a texture of its own, large enough for every shifted layer.
    /// </summary>
    public class SeparetedTextureBlenderManager : ITextureBlenderManager
    {
        private readonly Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();

        public Sprite FetchSprite(ISourceTexturesData data, bool cache = false)
        {
            Sprite sprite;
            // Unity's bool check fails for destroyed sprites, so their key gets a fresh texture.
            if (_cache.TryGetValue(data.Key, out sprite) && sprite)
            {
                return sprite;
            }

            // Starting at 1 keeps the texture at least 1 by 1 when no target has a sprite.
            var width = 1f;
            var height = 1f;
            foreach (var target in data.GetBlendTargets())
            {
                if (!target.Sprite)
                {
                    continue;
                }
                // Example: a 64 by 32 sprite offset by (-10, 5) needs 74 by 37.
                width = Mathf.Max(width, target.Sprite.rect.width + Mathf.Abs(target.Offset.x));
                height = Mathf.Max(height, target.Sprite.rect.height + Mathf.Abs(target.Offset.y));
            }

            // The casts drop fractions, so a width of 74.6 gives 74 pixels.
            var texture = new Texture2D((int) width, (int) height) { name = data.Key };
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), data.SpritePivot);
            if (cache)
            {
                _cache[data.Key] = sprite;
            }
            return sprite;
        }
    }
}
