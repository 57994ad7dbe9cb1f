/*
 * Asset holding the base leaf sprite and the pattern overlays blended into strain leaf sprites.
 */
using UnityEngine;


public class PlantStrainSourceSpritesProvider : ScriptableObject
{
    [Header("Leaf sources")]
    public Sprite Leaf;
    public Sprite[] Patterns;
}
