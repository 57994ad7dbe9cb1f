using UnityEngine;

/// <summary>
/// The canvas of the dead-drop case scene. The blocker covers the window while a case is being
/// opened, so nothing else can be tapped.
/// </summary>
public class DeadDropCanvasController : MonoBehaviour
{
    [SerializeField] private CaseAnimatorController _caseController;
    [SerializeField] private GameObject _blocker;

    public CaseAnimatorController CaseController
    {
        get { return _caseController; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// An opened case stays the current one and is shown again when the canvas comes back.
    /// </summary>
    public void Close()
    {
        HideBlocker();
        gameObject.SetActive(false);
    }

    public void ShowBlocker()
    {
        if (_blocker != null)
            _blocker.SetActive(true);
    }

    public void HideBlocker()
    {
        if (_blocker != null)
            _blocker.SetActive(false);
    }
}
