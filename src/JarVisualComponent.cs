/*
 * Drives the sprite layers of a jar. It tints the fill layers from a strain's color ids, hides the
 * contents when the jar is empty, switches the highlight, and fades the layers together. Colors
 * are looked up in PlantStrainSpriteFactory tables indexed by the strain's ids, so those ids must
 * be within the tables' range.
 */
using UnityEngine;

public class JarVisualComponent : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _jarBottom;

    [SerializeField]
    private SpriteRenderer _jarFill;

    [SerializeField]
    private SpriteRenderer _jarFillTop1;

    [SerializeField]
    private SpriteRenderer _jarFillTop2;

    [SerializeField]
    private SpriteRenderer _jarFillTop3;

    [SerializeField]
    private SpriteRenderer _jar;

    [SerializeField]
    private SpriteRenderer _jarBlick;

    [SerializeField]
    private SpriteRenderer _jarHighlight;

    [SerializeField]
    private SpriteRenderer _jarShadow;

    [SerializeField]
    private Renderer _jarLogo;

    public void UpdateSpritesColor(PlantsModels.PlantStrain strain)
    {
        // The bottom and the fill share the main color. The jar glass takes the first top color.
        _jarBottom.color = PlantStrainSpriteFactory.JarFillMainColors[strain.JarFillMainColorId];

        _jarFill.color = PlantStrainSpriteFactory.JarFillMainColors[strain.JarFillMainColorId];
        _jarFillTop1.color = PlantStrainSpriteFactory.JarFillTopColors1[strain.JarFillTopColor1Id];
        _jarFillTop2.color = PlantStrainSpriteFactory.JarFillTopColors2[strain.JarFillTopColor2Id];
        _jarFillTop3.color = PlantStrainSpriteFactory.JarFillTopColors3[strain.JarFillTopColor3Id];

        _jar.color = PlantStrainSpriteFactory.JarFillTopColors1[strain.JarFillTopColor1Id];
    }

    public void SetEmpty(bool empty)
    {
        // Only the content layers are hidden. The glass, shine, highlight, shadow and logo stay
        // visible.
        _jarBottom.enabled = !empty;
        _jarFill.enabled = !empty;
        _jarFillTop1.enabled = !empty;
        _jarFillTop2.enabled = !empty;
        _jarFillTop3.enabled = !empty;
    }

    public void SetHighlighted(bool value)
    {
        _jarHighlight.enabled = value;
    }

    /// <summary>
    /// The highlight layer is left out of the fade and keeps its own alpha.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        SetAlpha(alpha, _jarBottom);
        SetAlpha(alpha, _jarFill);
        SetAlpha(alpha, _jarFillTop1);
        SetAlpha(alpha, _jarFillTop2);
        SetAlpha(alpha, _jarFillTop3);
        SetAlpha(alpha, _jar);
        SetAlpha(alpha, _jarBlick);
        SetAlpha(alpha, _jarShadow);
        SetAlpha(alpha, _jarLogo);
    }

    private void SetAlpha(float alpha, SpriteRenderer spriteRenderer)
    {
        var color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }

    private void SetAlpha(float alpha, Renderer renderer)
    {
        // The logo is a plain Renderer, so its alpha is set on its own material instance, not on a
        // sprite color.
        var material = renderer.material;
        var color = material.color;
        color.a = alpha;
        material.color = color;
    }
}
