/*
 * Base component for UI views. It shows and hides its game object while tracking an IsActive flag,
 * sets its draw order among its siblings, and destroys its game object on request.
 */
using UnityEngine;

public class ViewPresenter : MonoBehaviour
{
    public BaseWindowController Owner;

    [Header("View Presenter")]
    public RectTransform ViewBounds;

    /// <summary>
    /// Reflects only calls to Show and Hide, so activating the object any other way leaves it
    /// false.
    /// </summary>
    private bool _isActive = false;

    public bool IsActive
    {
        get { return _isActive; }
    }
    
    public virtual void Show()
    {
        gameObject.SetActive(true);
        _isActive = true;
    }

    public virtual void Hide()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }

        _isActive = false;
    }

    /// <summary>
    /// Change render sort order in the layer
    /// </summary>
    /// <param name="priority">Hard priority, 0 is top</param>
    public void SetPriority(int priority)
    {
        transform.SetSiblingIndex(priority);
    }

    public void DestroyView()
    {
        if (gameObject != null)
        {
            // Unity destroys the object at the end of the current frame, not at once.
            GameObject.Destroy(gameObject);
        }
    }
}
