using UnityEngine;

/// <summary>
/// The HUD panel that holds the buttons floating over world objects. Instance is null while no
/// panel exists in the scene.
/// </summary>
public class DynamicButtonsPanelPresenter : MonoBehaviour
{
    [SerializeField]
    private RectTransform _dynamicButtonsTransform;

    public static DynamicButtonsPanelPresenter Instance { get; private set; }

    public RectTransform DynamicButtonsTransform
    {
        get { return _dynamicButtonsTransform != null ? _dynamicButtonsTransform : GetComponent<RectTransform>(); }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
