/*
 * Maps rarities to sprites for the item card, using three inspector-filled arrays of rarity and
 * sprite pairs for the background, line and frame images. Each getter scans its array in order and
 * returns the first match, or null when no entry has that rarity.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity shows the pairs as editable array entries in the inspector.
/// </summary>
[Serializable]
public class ImageByRare
{
    public GameConstants.Rarity Rarity;
    public Sprite Image;
}

public class ItemCardWindowHelper : MonoBehaviour
{
    [SerializeField]
    private ImageByRare[] _backRaritySprites;
    [SerializeField]
    private ImageByRare[] _lineRaritySprites;
    [SerializeField]
    private ImageByRare[] _frameRaritySprites;

    public Sprite GetBackSpriteByRare(GameConstants.Rarity rarity)
    {
        for (int i = 0; i < _backRaritySprites.Length; i++)
        {
            if (_backRaritySprites[i].Rarity == rarity)
            {
                return _backRaritySprites[i].Image;
            }
        }
        return null;
    }

    public Sprite GetLineSpriteByRare(GameConstants.Rarity rarity)
    {
        for (int i = 0; i < _lineRaritySprites.Length; i++)
        {
            if (_lineRaritySprites[i].Rarity == rarity)
            {
                return _lineRaritySprites[i].Image;
            }
        }
        return null;
    }

    public Sprite GetFrameSpriteByRare(GameConstants.Rarity rarity)
    {
        for (int i = 0; i < _frameRaritySprites.Length; i++)
        {
            if (_frameRaritySprites[i].Rarity == rarity)
            {
                return _frameRaritySprites[i].Image;
            }
        }
        return null;
    }
}
