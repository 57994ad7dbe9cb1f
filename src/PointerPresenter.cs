/*
 * View for a tutorial pointer: it exposes the object to animate and, on Hide, deactivates the
 * listed objects and disables the listed components before the base hide.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointerPresenter: ViewPresenter
{
    [SerializeField]
    private GameObject pointer;

    public GameObject Pointer
    {
        get
        {
            // With no pointer child assigned, tweens move the whole view object.
            return (pointer != null) ? pointer : gameObject;
        }
    }
    [SerializeField]
    private List<GameObject> _objectsForHide;
    [SerializeField]
    private List<UnityEngine.Behaviour> _componentsForHide;

    public void SetLowerPriority()
    {
        ViewBounds.SetAsFirstSibling();
    }

    public override void Hide()
    {
        foreach (var go in _objectsForHide)
        {
            go.SetActive(false);
        }
        foreach (var component in _componentsForHide)
        {
            component.enabled = false;
        }
        base.Hide();
    }
}
