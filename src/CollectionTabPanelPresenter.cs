/*
 * Keeps three tab toggles and a CurrentTab property in step both ways: a toggle switching on sets
 * CurrentTab, and a change to CurrentTab switches the matching toggle on. Init must run first,
 * since it wires the listeners and selects the Collection tab. The dead-drop toggle also shows or
 * hides its canvas and, when switched on, asks the case controller to show the case.
 */
using UnityEngine;
using GameConstants;

public class CollectionTabPanelPresenter: UIDataViewPresenter
{
    [SerializeField] private InteractiveToggle _shopTabToggle;
    [SerializeField] private InteractiveToggle _deadDropTabToggle;
    [SerializeField] private InteractiveToggle _collectionTabToggle;
    [SerializeField] private GameObject _deadDropCanvas;
    [SerializeField] private CaseAnimatorController _caseController;

    /// <summary>
    /// Read by other code to learn which tab is selected; also settable from outside to switch
    /// tabs.
    /// </summary>
    private readonly Property<GameConstants.UI.CollectionWindow.TabType> _currentTab = new Property<GameConstants.UI.CollectionWindow.TabType>();

    public Property<GameConstants.UI.CollectionWindow.TabType> CurrentTab
    {
        get { return _currentTab; }
    }

    public override void Init()
    {
        _shopTabToggle.Init();
        _deadDropTabToggle.Init();
        _collectionTabToggle.Init();

        _shopTabToggle.Toggle.onValueChanged.AddListener(ShopToggle_ValueChanged);
        _deadDropTabToggle.Toggle.onValueChanged.AddListener(DeadDropTabToggle_ValueChanged);
        _collectionTabToggle.Toggle.onValueChanged.AddListener(CollectionTabToggle_ValueChanged);
        _currentTab.ValueChanged += CurrentTab_ValueChanged;
        // Starts on the Collection tab after all handlers are attached.
        _currentTab.Set(UI.CollectionWindow.TabType.Collection, false);
    }

    private void OnDestory()
    {
        _shopTabToggle.Toggle.onValueChanged.RemoveListener(ShopToggle_ValueChanged);
        _deadDropTabToggle.Toggle.onValueChanged.RemoveListener(DeadDropTabToggle_ValueChanged);
        _collectionTabToggle.Toggle.onValueChanged.RemoveListener(CollectionTabToggle_ValueChanged);
    }

    /// <summary>
    /// Off events are ignored; the tab changes only when a toggle reports switching on.
    /// </summary>
    private void ShopToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(UI.CollectionWindow.TabType.Shop, false);
    }

    private void DeadDropTabToggle_ValueChanged(bool value)
    {
        // The dead-drop canvas follows its toggle both on and off.
        _deadDropCanvas.gameObject.SetActive(value);
        if (value)
        {
            CurrentTab.Set(UI.CollectionWindow.TabType.DeadDrop, false);
            _caseController.ShowCaseIfOpened();
        }
    }

    private void CollectionTabToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(UI.CollectionWindow.TabType.Collection, false);
    }

    /// <summary>
    /// Lets code that sets CurrentTab move the UI; values other than these three leave the toggles
    /// unchanged.
    /// </summary>
    private void CurrentTab_ValueChanged(UI.CollectionWindow.TabType type)
    {
        switch (type)
        {
            case UI.CollectionWindow.TabType.Shop:
                _shopTabToggle.Toggle.isOn = true;
                break;
            case UI.CollectionWindow.TabType.DeadDrop:
                _deadDropTabToggle.Toggle.isOn = true;
                break;
            case UI.CollectionWindow.TabType.Collection:
                _collectionTabToggle.Toggle.isOn = true;
                break;
        }
    }
}
