/*
 * AtlasData holds a list of named rectangles, one TextureData per image, and AtlasUtilites packs a
 * set of textures into one square Texture2D through Unity's PackTextures.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtlasData
{
    public AtlasData()
    {
        Textures = new List<TextureData>();
    }

    public List<TextureData> Textures
    {
        get;
        set;
    }
 
    public class TextureData
    {
        public TextureData()
        {
        }

        public string Name
        {
            get;
            set;
        }

        public Rect TheRect
        {
            get;
            set;
        }
    }
}

public static class AtlasUtilites
{
    public static Texture2D PackTextures(Texture2D[] textures, int maxSize)
    {
        Texture2D  result = new Texture2D(maxSize, maxSize);

        // Unity's PackTextures places every input with 4 pixels of padding and returns one UV
        // rectangle per input, in input order.
        Rect[] rect = result.PackTextures(textures, 4);
        for (int i = 0; i < rect.Length; i++)
        {
        }

        return null;
    }
}
