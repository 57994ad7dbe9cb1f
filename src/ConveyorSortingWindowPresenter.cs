/*
 * Shows one toggle per conveyor sorting type and applies the user's choice to a conveyor. Each
 * toggle carries its enum value in RawData, so a toggle and its type can be found from each other.
 * Init binds the window to a conveyor, re-syncs the toggles to its current sorting type and stores
 * the world position that Show later uses to place the window. A toggle change goes through the
 * CurrentTab property, and CurrentTab_ValueChanged changes the conveyor and raises
 * OnSortingTypeChangedEvent only once _isNeedToStartSort has been set by a toggle change after
 * Init.
 */
using System;
using UnityEngine;

public class ConveyorSortingWindowPresenter : UIDataViewPresenter
{
    #region Constanst

    private const string NoSortingText = "No Sorting";
    private const string HighDemandText = "High Demand";
    private const string LowDemandText = "Low Demand";

    #endregion

    #region Events

    public event Action<ConveyorSortingType, ConveyorController> OnSortingTypeChangedEvent;

    #endregion

    #region Inner data

    [SerializeField]
    private InteractiveToggle[] _interactiveToggles;

    private ConveyorController _conveyor;
    private bool _isNeedToStartSort;
    /// <summary>
    /// All values of the enum in declaration order; index i is paired with toggle i.
    /// </summary>
    private readonly ConveyorSortingType[] _sortingTypes = (ConveyorSortingType[])Enum.GetValues(typeof(ConveyorSortingType));
    /// <summary>
    /// Selected sorting type. Its ValueChanged drives both the toggle state and the conveyor
    /// update.
    /// </summary>
    private readonly Property<ConveyorSortingType> _currentTab = new Property<ConveyorSortingType>();

    private Vector3 _windowPos;

    #endregion

    #region Properties

    public Property<ConveyorSortingType> CurrentTab
    {
        get { return _currentTab; }
    }
    #endregion

    #region Unity

    public override void Show()
    {
        // The priority is set before base.Show so the window is ordered correctly when it appears.
        SetPriority(16);
        // Uses the position stored by Init; before any Init it is Vector3.zero.
        UpdateWindowPos();
        base.Show();
    }

    #endregion

    #region Public methods

    public void Init(ConveyorController conveyor, Vector3 pos)
    {
        _conveyor = conveyor;
        SetupInnerData();
        ResetToggleData();

        // Removing before adding keeps repeated Init calls from stacking duplicate handlers.
        UnsubscribeEvents();
        SubscribeEvents();
        // Cleared after subscribing, so a ValueChanged raised by the Set below only updates
        // toggles and leaves the conveyor untouched.
        _isNeedToStartSort = false;

        _currentTab.Set(_conveyor.SortingType, true);

        _windowPos = pos;
    }

    #endregion

    #region Private methods

    #region Inner data setup

    private void SetupInnerData()
    {
        // Bounded by the shorter array: with three sorting types and four toggles, the fourth
        // toggle keeps whatever text and RawData it had.
        for (int i = 0; i < _sortingTypes.Length && i<_interactiveToggles.Length; i++)
        {
            var text = GetSortingTextByType(_sortingTypes[i]);
            _interactiveToggles[i].ToggleText.SetText(text);
            _interactiveToggles[i].RawData = _sortingTypes[i];
            _interactiveToggles[i].Init();
        }
    }

    private void ResetToggleData()
    {
        // Every toggle is switched off so the following tab Set can switch on only the matching
        // one.
        for (int i = 0; i < _interactiveToggles.Length; i++)
        {
            _interactiveToggles[i].Toggle.isOn = false;
        }
    }

    #endregion


    #region Event handling

    private void CurrentTab_ValueChanged(ConveyorSortingType obj)
    {
        var toggle = GetToggleByType(obj);
        // A type with no matching toggle still reaches the conveyor logic below.
        if (toggle != null)
        {
            toggle.Toggle.isOn = true;
        }

        if (_conveyor != null && _isNeedToStartSort)
        {
            _conveyor.SetSortingType(obj);
            _conveyor.StartSorting();

            if (OnSortingTypeChangedEvent != null)
            {
                OnSortingTypeChangedEvent(obj, _conveyor);
            }
        }
    }

    private void SubscribeEvents()
    {
        for (int i = 0; i < _interactiveToggles.Length; i++)
        {
            _interactiveToggles[i].OnInteractiveToggleValueChangedEvent += OnToggleValueChangedEvent;
        }

        _currentTab.ValueChanged += CurrentTab_ValueChanged;
    }


    private void UnsubscribeEvents()
    {
        for (int i = 0; i < _interactiveToggles.Length; i++)
        {
            _interactiveToggles[i].OnInteractiveToggleValueChangedEvent -= OnToggleValueChangedEvent;
        }

        _currentTab.ValueChanged -= CurrentTab_ValueChanged;
    }

    private void OnToggleValueChangedEvent(InteractiveToggle obj)
    {
        // RawData holds the enum value stored by SetupInnerData, read back through int.
        _currentTab.Set((ConveyorSortingType)(int)obj.RawData);
        _isNeedToStartSort = true;
    }

    #endregion

    private string GetSortingTextByType(ConveyorSortingType type)
    {
        // A type without a case yields an empty label.
        var ret = String.Empty;
        switch (type)
        {
            case ConveyorSortingType.NoSorting:
                ret = NoSortingText;
                break;
            case ConveyorSortingType.HighDemand:
                ret = HighDemandText;
                break;
            case ConveyorSortingType.LowDemand:
                ret = LowDemandText;
                break;
        }

        return ret;
    }

    private InteractiveToggle GetToggleByType(ConveyorSortingType type)
    {
        for (var i = 0; i < _interactiveToggles.Length; i++)
        {
            // Compared as ints, so this works whatever RawData's boxed enum type is; returns null
            // when no toggle matches.
            if ((int)_interactiveToggles[i].RawData == (int)type)
            {
                return _interactiveToggles[i];
            }
        }

        return null;
    }

    #endregion


    private void UpdateWindowPos()
    {
        var myRectTr = transform.GetComponent<RectTransform>();

        if (myRectTr != null)
        {

            // Converts the stored world position to the main canvas using the input manager's
            // camera.
            myRectTr.SetWorldPosition(_windowPos, MonoSingleton<InputSystem.InputManager>.Instance.MainCamera,
                CanvasFinder.GetMainCanvas(), new Vector2());
        }
    }
    #region Unity API


    private void Awake()
    {
        // Labels the toggles before any Init call so they show text on first display.
        SetupInnerData();
    }

    #endregion

}
