/*
 * Colors the layered images of a jar from a plant strain's palette indices, hides the jar's
 * contents when it is empty, and fades every layer through one alpha value. UpdateSpritesColor
 * sets the colors and logo, SetEmpty turns the contents on or off, and SetAlpha changes only
 * transparency, so the three can be called in any order.
 */
using UnityEngine;
using UnityEngine.UI;
using PlantsModels;

public class JarPresenter : ViewPresenter {
    [SerializeField]
    private Image _jarBottom;
    [SerializeField]
    private Image _jarFill;
    [SerializeField]
    private Image _jarFillTop1;
    [SerializeField]
    private Image _jarFillTop2;
    [SerializeField]
    private Image _jarFillTop3;
    [SerializeField]
    private Image _jar;
    [SerializeField]
    private Image _jarBlick;
    [SerializeField]
    private Image _jarLogo;

    /// <summary>
    /// Each layer looks up a color in a static palette array on PlantStrainSpriteFactory, using the
    /// index stored on the strain. An index past the end of its array throws.
    /// </summary>
    public void UpdateSpritesColor(PlantStrain strain) {
        _jarBottom.color = PlantStrainSpriteFactory.JarFillMainColors[strain.JarFillMainColorId];
        // Bottom and fill use the same main color, so the contents read as one mass.
        _jarFill.color = PlantStrainSpriteFactory.JarFillMainColors[strain.JarFillMainColorId];

        _jarFillTop1.color = PlantStrainSpriteFactory.JarFillTopColors1[strain.JarFillTopColor1Id];
        _jarFillTop2.color = PlantStrainSpriteFactory.JarFillTopColors2[strain.JarFillTopColor2Id];
        _jarFillTop3.color = PlantStrainSpriteFactory.JarFillTopColors3[strain.JarFillTopColor3Id];
        // The glass uses the first top palette at the first top layer's index, so it always
        // matches _jarFillTop1.
        _jar.color = PlantStrainSpriteFactory.JarFillTopColors1[strain.JarFillTopColor1Id];
        _jarLogo.sprite = strain.GetStrainIcon();
    }
    
    
    /// <summary>
    /// Only the five contents layers are toggled. The glass, highlight and logo stay visible, so an
    /// empty jar still shows as a jar.
    /// </summary>
    public void SetEmpty(bool empty)
    {
        _jarBottom.enabled = !empty;
        _jarFill.enabled = !empty;
        _jarFillTop1.enabled = !empty;
        _jarFillTop2.enabled = !empty;
        _jarFillTop3.enabled = !empty;
    }

    public void SetAlpha(float alpha)
    {
        SetAlpha(alpha, _jarBottom);
        SetAlpha(alpha, _jarFill);
        SetAlpha(alpha, _jarFillTop1);
        SetAlpha(alpha, _jarFillTop2);
        SetAlpha(alpha, _jarFillTop3);
        SetAlpha(alpha, _jar);
        SetAlpha(alpha, _jarBlick);
        SetAlpha(alpha, _jarLogo);
    }

    /// <summary>
    /// Color is a struct, so it is copied, changed and written back. Only alpha changes and the RGB
    /// tint is kept.
    /// </summary>
    private void SetAlpha(float alpha, Image spriteRenderer)
    {
        Color color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
