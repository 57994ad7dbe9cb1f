using UnityEngine;

namespace TextureManagement
{
    /// <summary>
    /// One layer of a blend: a sprite drawn with a tint, shifted by an offset in pixels.
    /// </summary>
    public interface ITextureBlendTarget
    {
        Sprite Sprite { get; }
        Color ColorTint { get; }
        Vector2 Offset { get; }
    }
}
