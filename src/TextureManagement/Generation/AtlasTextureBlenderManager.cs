/*
 * Hands out sprites that each cover one slot of the current page texture, filled in row-major
 * order. A new page is made when none exists or all slots are taken. With cache set, a sprite is
 * kept by its data key and returned again while it still exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TextureManagement.Generation
{
    /// <summary>
    /// Blends sprites into fixed-size slots of shared atlas pages; a full page starts a new one.
    /// </summary>
    public class AtlasTextureBlenderManager : ITextureBlenderManager
    {
        /// <summary>
        /// 8 by 8 gives 64 slots per page.
        /// </summary>
        private const int kSlotsPerSide = 8;

        private readonly string _atlasName;
        private readonly Vector2 _slotSize;
        private readonly Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();
        private Texture2D _page;
        private int _usedSlots;

        public AtlasTextureBlenderManager(string atlasName, Vector2 slotSize)
        {
            _atlasName = atlasName;
            // Sizes below 1 are raised to 1, so pages and slot rects are never empty.
            _slotSize = new Vector2(Mathf.Max(1f, slotSize.x), Mathf.Max(1f, slotSize.y));
        }

        public Sprite FetchSprite(ISourceTexturesData data, bool cache = false)
        {
            Sprite sprite;
            // Unity's bool check fails for destroyed sprites, so such a key gets a new slot.
            if (_cache.TryGetValue(data.Key, out sprite) && sprite)
            {
                return sprite;
            }

            if (_page == null || _usedSlots == kSlotsPerSide * kSlotsPerSide)
            {
                // Earlier pages are no longer tracked here; their sprites still point at them.
                _page = new Texture2D((int) _slotSize.x * kSlotsPerSide, (int) _slotSize.y * kSlotsPerSide) { name = _atlasName };
                _usedSlots = 0;
            }
            // Example: slot 10 is at column 10 % 8 = 2 and row 10 / 8 = 1, so x = 2 slot widths
            // and y = 1 slot height.
            var x = _usedSlots % kSlotsPerSide * _slotSize.x;
            var y = _usedSlots / kSlotsPerSide * _slotSize.y;
            _usedSlots++;

            sprite = Sprite.Create(_page, new Rect(x, y, _slotSize.x, _slotSize.y), data.SpritePivot);
            sprite.name = data.Key;
            if (cache)
            {
                _cache[data.Key] = sprite;
            }
            return sprite;
        }
    }
}
