/*
 * Shows an icon for an assignment kind: the caller picks one of three kinds and the presenter puts
 * the matching serialized sprite into its image.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssignmentPanelPresenter : UIDataViewPresenter
{
    public enum eAssignmentType
    {
        Items,
        Outfits,
        Building
    }

    [SerializeField]
    private Sprite _iconItem;

    [SerializeField]
    private Sprite _iconOutfit;

    [SerializeField]
    private Sprite _iconBuilding;

    [SerializeField]
    private Image _iconImage;
        
    public void SetAssignmentType(eAssignmentType type)
    {
        // Any value outside the three named kinds leaves the current sprite unchanged.
        switch (type)
        {
            case eAssignmentType.Items:
                _iconImage.sprite = _iconItem;
                break;
            case eAssignmentType.Outfits:
                _iconImage.sprite = _iconOutfit;
                break;
            case eAssignmentType.Building:
                _iconImage.sprite = _iconBuilding;
                break;
        }
    }
}
