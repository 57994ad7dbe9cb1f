/*
 * Keeps track of UI windows by WindowType: a registry of every window that has been shown, the
 * subset currently shown, and a current window exposed through read-only wrappers. Showing a
 * window registers it, makes it current, shows it and raises OnWindowShowEvent; hiding removes it
 * from the active list and, if it was current, hands current to the active window of highest
 * priority before raising OnWindowHideEvent. Most bulk hide methods skip LevelUpWindow;
 * HideWindowsWithTypes and ClearWindowsList do not. Init must run before other calls, since it
 * creates the registry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using UnityEngine;

public enum WindowType
{
    /// <summary>
    /// Unknown is -1, so the real window types count up from 0 in the order listed.
    /// </summary>
    Unknown = -1,
    ActivityIndicatorWindow,
    BuildingBuyingInfoWindow,
    BuildingInfoWindow,
    CardWindow,
    CharacterInfoWindow,
    CollectionWindow,
    ConveyorSortingWindow,
    DebugInfoWindow,
    InfoWindow,
    InventoryWindow,
    ItemCardWindow,
    JailHospitalInfoWindow,
    LevelUnlockedWindow,
    LevelUpWindow,
    LoadingWindow,
    ManualTradingWindow,
    MoreInfoWindow,
    PlantGrowProcessWindow,
    ProductSelectWindow,
    ProductSellingWindow,
    QuestWindow,
    RadioStationInfoWindow,
    ReconSelectionWindow,
    ReconWindow,
    SeedCardWindow,
    StaffWindow,
    WarehouseLinkingWindow
}

public class WindowsPool : MonoSingleton<WindowsPool>
{
    public event Action<WindowType> OnWindowHideEvent;
    public event Action<WindowType> OnWindowShowEvent;

    private List<BaseWindowController> _windows;
    private readonly Property<BaseWindowController> _currentWindow = new Property<BaseWindowController>();
    private readonly EList<BaseWindowController> _activeWindows = new EList<BaseWindowController>();   

    public ReadonlyProperty<BaseWindowController> CurrentWindow { get { return _currentWindow; } }
    public IReadonlyList<BaseWindowController> ActiveWindows { get { return _activeWindows; } }
    public bool IsInputEnabled { get; private set; }

    public override void Init()
    {
        base.Init();
        _windows = new List<BaseWindowController>();
        IsInputEnabled = true;
    }

    /// <summary>
    /// The flag is pushed only to windows already registered; windows shown later are not updated
    /// here.
    /// </summary>
    public void SetInputEnabled(bool value)
    {
        IsInputEnabled = value;
        foreach (var window in _windows)
        {
            window.InputEnabled = value;
        }
    }

    public void ShowWindow(WindowType type)
    {
        // Lookup covers only registered windows, so a type whose controller was never passed to
        // ShowWindow finds nothing, and the call does nothing.
        var windowToShow = GetWindowControllerByType(type);
        ShowWindow(windowToShow);
    }

    public void ShowWindow(BaseWindowController windowToShow)
    {
        if(windowToShow == null) return;

        if(!_windows.Contains(windowToShow))
        {
            _windows.Add(windowToShow);
        }

        // Becomes current even if another window is current, regardless of priority; priority only
        // matters when the current window is hidden.
        _currentWindow.Set(windowToShow, true);

        if (_currentWindow.Value == null)
        {
            Debug.LogWarning("_currentWindow.Value == null");
            return;
        }

        _currentWindow.Value.ShowWindow();

        if (!_activeWindows.Contains(windowToShow))
        {
            _activeWindows.Add(windowToShow);
        }

        if (OnWindowShowEvent != null) OnWindowShowEvent(windowToShow.Type);
    }
    /// <summary>
    /// Returns the live active list itself, so changes made by the caller alter the pool's state.
    /// </summary>
    public List<BaseWindowController> GetAllActiveWindows()
    {
        return _activeWindows;
    }

    public void HideCurrentWindow()
    {
        HideWindow(_currentWindow);
    }
    public void HideAllWindowsExceptCurrent()
    {
        // HideWindow changes only the active list, never the registry, so indexing through the
        // registry while hiding stays in step.
        for (var i = 0; i < _windows.Count; i++)
        {
            if (CurrentWindow.Value != _windows[i] && _windows[i].Type != WindowType.LevelUpWindow)
            {
                HideWindow(_windows[i]);
            }
        }
    }
    public void HideAllWindowsExceptCurrentAndTypes(params WindowType[] types)
    {
        for (var i = 0; i < _windows.Count; i++)
        {

            if (CurrentWindow.Value != _windows[i] && !Array.Exists(types, (type) =>
            {
                return type == _windows[i].Type;
            }) && _windows[i].Type != WindowType.LevelUpWindow)
            {
                HideWindow(_windows[i]);
            }
        }
    }
    /// <summary>
    /// Hides all windows with specified types.
    /// </summary>
    public void HideWindowsWithTypes(params WindowType[] types)
    {
        for (var i = 0; i < _windows.Count; i++)
        {
            if (Array.Exists(types, (type) =>
            {
                return type == _windows[i].Type;
            }))
            {
                HideWindow(_windows[i]);
            }
        }
    }
    public void HideAllWindows()
    {
        for (var i = 0; i < _windows.Count; i++)
        {
            if(_windows[i].Type != WindowType.LevelUpWindow)
            {
                HideWindow(_windows[i]);
            }            
        }
        // Current is cleared even if a LevelUpWindow stays active.
        _currentWindow.Set(null);
    }
    public void HideAllWindowsExceptTypes(params WindowType[] types)
    {
        for (var i = 0; i < _windows.Count; i++)
        {
            if (!Array.Exists(types, (type) =>
            {
                return type == _windows[i].Type;
            }) && _windows[i].Type != WindowType.LevelUpWindow)
            {
                HideWindow(_windows[i]);
            }
        }
    }
    public void HideWindow(BaseWindowController windowController)
    {
        if (windowController == null) return;

        var windowType = windowController.Type;

        windowController.HideWindow();
        _activeWindows.Remove(windowController);

        if (windowController == _currentWindow.Value)
        {
            if (_activeWindows.Count > 0)
            {
                // The highest priority wins, and a tie keeps the earlier active window.
                // Example: active priorities 2, 5, 5 select the second window.
                var priority = int.MinValue;
                for (var i = 0; i < _activeWindows.Count; i++)
                {
                    if (_activeWindows[i].Priority > priority)
                    {
                        var tempWindowController = _activeWindows[i];
                        priority = tempWindowController.Priority;
                        _currentWindow.Set(tempWindowController);
                    }
                }
            }
            else
            {
                _currentWindow.Set(null);
            }
        }
        // The event fires for every hide request that reaches here, including windows that were
        // not active.
        if (OnWindowHideEvent != null) OnWindowHideEvent(windowType);
    }

    public BaseWindowController GetWindowControllerByType(WindowType type)
    {
        for(var i = 0; i < _windows.Count; i++)
        {
            if(_windows[i].Type == type)
            {
                return _windows[i];
            }
        }

        return null;
    }
    /// <summary>
    /// True when any active window has this type, whether or not it is current.
    /// </summary>
    public bool ContainsActiveWidnow(WindowType type)
    {
        return _activeWindows.FindIndex((aw) => aw.Type == type) >= 0;
    }
    public void ClearWindowsList(bool hideWindows)
    {
        // Returns quietly when Init has not run yet.
        if (_windows == null) return;

        // Windows are hidden directly on their controllers, so no hide events fire and no new
        // current window is chosen before the lists are emptied.
        if (hideWindows)
        {
            for (var i = 0; i < _windows.Count; i++)
            {
                if(_windows[i] != null)
                {
                    _windows[i].HideWindow();
                }                
            }
        }        

        _currentWindow.Set(null);
        _windows.Clear();
        _activeWindows.Clear();
    }
}
