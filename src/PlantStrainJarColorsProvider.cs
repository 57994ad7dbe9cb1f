/*
 * Asset holding the jar fill colour arrays, read through PlantStrainSpriteFactory's JarFill
 * properties.
 */
using UnityEngine;


public class PlantStrainJarColorsProvider : ScriptableObject 
{
    public Color[] JarFillMainColor;
    public Color[] JarFillTopColor1;
    public Color[] JarFillTopColor2;
    public Color[] JarFillTopColor3;
}
