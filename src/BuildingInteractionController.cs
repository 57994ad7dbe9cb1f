/*
 * Routes taps on a building to selection, camera moves and the inside view, and shows or hides the
 * matching info window when the global selection changes. Init subscribes every building
 * controller to the selected-item property. A tap only selects the building, and that change calls
 * back into SelectedItem_ValueChanged, which opens the window. The show and hide dispatchers check
 * the same cases in the same order: jail or hospital, non-buyable radio station, bought, then
 * default buying window. Buying from the default window hides it, upgrades the building and clears
 * the selection.
 */
using System;
using GameConstants;
using UnityEngine;

public class BuildingInteractionController : InteractionControllerBase
{
    private BuildingPresenter _bPresenter;
    private bool IsBuidingBought { get { return _bPresenter.Controller.IsBought.Value; } }
    private bool IsJailHospital
    {
        get
        {
            return _bPresenter.Type == BuildingConstants.BuildingType.Hospital ||
                    _bPresenter.Type == BuildingConstants.BuildingType.Jail;
        }
    }
    #region Overrides of InteractionControllerBase

    public override void Init(InteractiveComponent iComponent)
    {
        // InitData must already hold a BuildingPresenter when Init runs. Otherwise the cast leaves
        // _bPresenter null and every later member fails on it.
        _bPresenter = iComponent.InitData as BuildingPresenter;
        Game.Controller.SelectedItem.ValueChanged += SelectedItem_ValueChanged;
    }

    public override void OnSimpleInteraction()
    {
        // A second tap on a building that is bought and already selected goes straight inside
        // instead of selecting it again.
        if (IsBuidingBought && Game.Controller.SelectedItem.Value == _bPresenter.Controller)
        {
            Game.Controller.ShowInsideView(_bPresenter.Controller);
            return;
        }

        // Selecting is skipped while this building or the city is in its interior look, or while
        // the camera is animating a look change.
        if (_bPresenter.Controller.Look.Value != BuildingConstants.BuildingLook.Inside && 
            Game.Controller.City.Look.Value != LocationStates.Interrior && 
            !Game.Controller.Camera.IsLookChangingAnimation)    
        {
            Game.Controller.Camera.CenterOnBuilding(_bPresenter);
            Game.Controller.Select(_bPresenter.Controller);
        }
    }

    public override void OnQuickInteraction()
    {
        if (_bPresenter.CanEnterBuilding() && !IsJailHospital)
        {
            Game.Controller.ShowInsideView(_bPresenter.Controller);
        }
    }

    private void SelectedItem_ValueChanged(ISelectable selected)
    {
        // A null selection reaches every subscribed building, so each one runs its hide path. Only
        // the building that matches the new selection opens its window and plays the click sound.
        if (selected == null)
        {
            HideInfoWindow();
            return;
        }

        if (selected == _bPresenter.Controller)
        {
            ShowInfoWindow();
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Click");
        }
    }

    private void ShowInfoWindow()
    {
        if (IsJailHospital)
        {
            ShowJailHospitalWindow();
            return;
        }
        else if (!_bPresenter.Controller.Type.CanBeBought && _bPresenter.Controller.Type.Type == BuildingConstants.BuildingType.RadioStation)
        {
            ShowRadioStationInfoWindow();
            return;
        }
        if (IsBuidingBought)
        {
            ShowBoughtInfoWindow();
        }
        else
        {
            ShowDefaultInfoWindow();
        }
    }

    private void HideInfoWindow()
    {
        if (IsJailHospital)
        {
            HideJailHospitalWindow();
            return;
        }
        else if (!_bPresenter.Controller.Type.CanBeBought && _bPresenter.Controller.Type.Type == BuildingConstants.BuildingType.RadioStation)
        {
            HideRadioStationInfoWindow();
            return;
        }
        if (IsBuidingBought)
        {
            HideBoughtInfoWindow();
        }
        else
        {
            HideDefaultInfoWindow();
        }
    }
    #region private window methods

    /// <summary>
    /// Acts as a toggle. If the pooled window is already active it is hidden. Otherwise it is shown
    /// and every other window is hidden, except debug info windows. The pooled instance is reused
    /// and is only constructed when the pool has none.
    /// </summary>
    private void ShowJailHospitalWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.JailHospitalInfoWindow) as JailHospitalInfoWindowController;
        if (window == null)
        {
            window = new JailHospitalInfoWindowController(WindowsPriority.MiddlePriority);
        }
        window.SetBuildingBehaviour(_bPresenter.Controller.Behaviour);
        window.Init();
        if (MonoSingleton<WindowsPool>.Instance.ActiveWindows.Contains(window))
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(window);
        }
        else
        {
            MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
            MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(new WindowType[] { WindowType.DebugInfoWindow });
        }
    }

    private void HideJailHospitalWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.JailHospitalInfoWindow) as JailHospitalInfoWindowController;
        if (window != null)
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(window);
        }
    }

    private void ShowDefaultInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.BuildingBuyingInfoWindow) as BuildingBuyingInfoWindowController;
        if (window == null)
        {
            window = new BuildingBuyingInfoWindowController();
        }

        window.Init(_bPresenter.Controller);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(new WindowType[] { WindowType.DebugInfoWindow });
        // Removing each handler before adding it keeps repeated shows of the same pooled window
        // from stacking duplicate handlers.
        window.BuildingBuyRequested -= Window_OnBuyingBuildingClicked;
        window.BuildingBuyRequested += Window_OnBuyingBuildingClicked;
        Game.Controller.User.Experience.CurrentLevel.ValueChanged -= Game_Controller_User_Experience_CurrentLevel;
        Game.Controller.User.Experience.CurrentLevel.ValueChanged += Game_Controller_User_Experience_CurrentLevel;
    }

    /// <summary>
    /// Refreshes the buying window for this building when the player's level changes. It
    /// unsubscribes itself only once it finds the window active, so a level change while the window
    /// is closed keeps the handler attached.
    /// </summary>
    private void Game_Controller_User_Experience_CurrentLevel(int value)
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.BuildingBuyingInfoWindow) as BuildingBuyingInfoWindowController;
        if (window != null && MonoSingleton<WindowsPool>.Instance.ActiveWindows.Contains(window))
        {
            Game.Controller.User.Experience.CurrentLevel.ValueChanged -= Game_Controller_User_Experience_CurrentLevel;
            window.UpdateData(_bPresenter.Controller);
        }
    }

    private void HideDefaultInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.BuildingBuyingInfoWindow) as BuildingBuyingInfoWindowController;
        if (window != null)
        {
            // The buying window is shared by all buildings. It is only hidden when it currently
            // shows this building, but this building's handlers are removed either way.
            if(window.CurrentBuyingInfo == _bPresenter.Controller)
            {
                MonoSingleton<WindowsPool>.Instance.HideWindow(window);
            }

            window.BuildingBuyRequested -= Window_OnBuyingBuildingClicked;
            Game.Controller.User.Experience.CurrentLevel.ValueChanged -= Game_Controller_User_Experience_CurrentLevel;
        }
    }

    private void ShowBoughtInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.BuildingInfoWindow) as BuildingInfoWindowController;

        if (window == null)
        {
            window = new BuildingInfoWindowController();
        }

        window.Init(_bPresenter);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(new WindowType[] { WindowType.DebugInfoWindow });
    }

    private void HideBoughtInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.BuildingInfoWindow) as BuildingInfoWindowController;

        if (window != null)
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(window);
        }
    }

    private void ShowRadioStationInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.RadioStationInfoWindow) as RadioStationInfoWindowController;

        if (window == null)
        {
            window = new RadioStationInfoWindowController();
        }

        window.Init(_bPresenter);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(new WindowType[] { WindowType.DebugInfoWindow });
    }

    private void HideRadioStationInfoWindow()
    {
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.RadioStationInfoWindow) as RadioStationInfoWindowController;
        if (window != null)
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(window);
        }
    }

    #endregion

    /// <summary>
    /// The window is hidden here directly, before Upgrade runs. The deselect below calls
    /// HideInfoWindow through the selection handler, and that picks its branch from IsBuidingBought
    /// as it stands after the upgrade.
    /// </summary>
    private void Window_OnBuyingBuildingClicked()
    {
        HideDefaultInfoWindow();

        _bPresenter.Controller.Upgrade();
        
        Game.Controller.Select(null);
    }

    #endregion
}
