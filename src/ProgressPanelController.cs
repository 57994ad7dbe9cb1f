/*
 * Keeps the experience bar and level label in step with the user's experience data and plays
 * level-ups one level at a time. The _current fields follow the experience controller, and the _ui
 * fields hold what the panel shows. Pending levels wait in an ascending list, and each one plays
 * as a fill to full, then a label change, then a level-up window whose closing claims it. Init
 * must run before use.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressPanelController : RootPanelController
{
    [SerializeField]
    private ProgressPanelPresenter _progressPanelPresenter;

    private int _currentLevel = 0;
    private int _currentExperience = 0;

    private int _uiExperience = 0;
    private int _uiLevel = 0;

    private IExperienceController _expController;

    private List<int> _newLevelsHandler = new List<int>();

    public void Init()
    {
        _progressPanelPresenter.Init();
        _progressPanelPresenter.LevelPanelPresenter.OnAnimationChangeLevel += OnAnimationChangeLevel;
        _progressPanelPresenter.OnLevelUpAnimationEnd += OnLevelUpAnimationEnd;
        _progressPanelPresenter.OnXPIncreaseAnimationEnd += OnXPIncreaseAnimationEnd;

        _expController = Game.Controller.User.Experience;
        _expController.LevelChanged += OnLevelUpHandlerNotification;
        // Sets the data and shown values together without animation, so the panel starts in step
        // with the user.
        OnUserDataRecieved(_expController.CurrentLevel.Value, _expController.CurrentExperience.Value, _expController.GetNextLevelExperience(_expController.CurrentLevel.Value));

        _expController.CurrentLevel.Bind(OnLevelChanged);
        _expController.CurrentExperience.Bind(OnExperienceChanged);
    }

    public void Destroy()
    {
        _progressPanelPresenter.DeInit();
        var experience = Game.Controller.User.Experience;
        experience.LevelChanged -= OnLevelUpHandlerNotification;
        experience.CurrentLevel.ValueChanged -= OnLevelChanged;
        experience.CurrentExperience.ValueChanged -= OnExperienceChanged;

        _progressPanelPresenter.LevelPanelPresenter.OnAnimationChangeLevel -= OnAnimationChangeLevel;
        _progressPanelPresenter.OnLevelUpAnimationEnd -= OnLevelUpAnimationEnd;
        _progressPanelPresenter.OnXPIncreaseAnimationEnd -= OnXPIncreaseAnimationEnd;
    }

    private void OnUserDataRecieved(int level, int experience, int nextLevelXp)
    {
        _currentLevel = level;
        _currentExperience = experience;

        _uiLevel = _currentLevel;
        _uiExperience = _currentExperience;

        _progressPanelPresenter.SetProgress(experience, nextLevelXp, false);
        _progressPanelPresenter.SetLevel(level);
    }

    /// <summary>
    /// Adds each level after the last known one up to old + delta and skips any that are already
    /// pending; with level 4 and delta 2 it adds 5 and 6.
    /// </summary>
    private void OnLevelUpHandlerNotification(int levelDelta)
    {
        int oldLvl = _currentLevel;
        int newLvl = oldLvl + levelDelta;

        for (int i = oldLvl + 1; i <= newLvl; i++)
        {
            if (!_newLevelsHandler.Contains(i))
            {
                _newLevelsHandler.Add(i);
            }
        }

        // If an animation is running, its end handler picks up the new pending levels.
        if (!_progressPanelPresenter.IsAnimation)
        {
            StartAnimationLevelUp();
        }
    }

    private void StartAnimationLevelUp()
    {
        // Fills the bar to the requirement of the shown level, for example 100 of 100, so the bar
        // ends full.
        int nextLvlExpCount = _expController.GetNextLevelExperience(_uiLevel);
        _progressPanelPresenter.SetProgress(nextLvlExpCount, nextLvlExpCount, true);
    }

    private void OnLevelUpAnimationEnd()
    {
        _uiExperience = 0;
        // Removes the level just played, which OnAnimationChangeLevel read from the head of the
        // list.
        _newLevelsHandler.RemoveAt(0);
        ShowLevelUpWindow();
    }

    private void OnXPIncreaseAnimationEnd()
    {
        if (_newLevelsHandler.Count > 0)
        {
            StartAnimationLevelUp();
        }
        else
        {
            OnExperienceChanged(_currentExperience);
        }
    }

    private void OnAnimationChangeLevel()
    {
        _uiLevel = _newLevelsHandler[0];
        _progressPanelPresenter.SetLevel(_uiLevel);
        _progressPanelPresenter.SetMaxProgress(_expController.GetNextLevelExperience(_uiLevel));
    }

    private void ShowLevelUpWindow()
    {
        // While the window is blocked, showing waits for the flag; ShowLevelUpWindowWithDelay
        // shows it once the flag turns false.
        if (MonoSingleton<ViewController>.Instance.IsLevelUpWindowBlocked.Value)
        {
            MonoSingleton<ViewController>.Instance.IsLevelUpWindowBlocked.ValueChanged += ShowLevelUpWindowWithDelay;
            return;
        }

        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.LevelUpWindow) as LevelUpWindowController;

        var data = new UIData(new Dictionary<string, object>() { { "LevelKey", _uiLevel } });

        if (window == null)
        {
            window = new LevelUpWindowController(data, WindowsPriority.MiddlePriority);
        }
        else
        {
            window.UpdateData(data);
        }

        // Removing before adding keeps a reused pooled window from holding this handler twice.
        window.OnLevelUpWindowClosed -= OnLevelUpWindowClosed;
        window.OnLevelUpWindowClosed += OnLevelUpWindowClosed;
        MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
    }

    private void ShowLevelUpWindowWithDelay(bool state)
    {
        if (state) return;

        MonoSingleton<ViewController>.Instance.IsLevelUpWindowBlocked.ValueChanged -= ShowLevelUpWindowWithDelay;
        ShowLevelUpWindow();
    }

    private void OnLevelUpWindowClosed()
    {
        // Claims the level the window showed, before the next pending level replaces _uiLevel.
        _expController.ClaimLevel(_uiLevel);

        if (_newLevelsHandler.Count > 0)
        {
            StartAnimationLevelUp();
        }
        else
        {
            OnExperienceChanged(_currentExperience);
        }
    }

    private void OnExperienceChanged(int currentExperience)
    {
        _currentExperience = currentExperience;
        // Skips while animating or when experience has not risen above the shown value; the
        // animation end handlers call back here with the stored value.
        if (!_progressPanelPresenter.IsAnimation && currentExperience > _uiExperience)
        {
            _uiExperience = currentExperience;

            var nextExp = _expController.GetNextLevelExperience(_expController.CurrentLevel.Value);

            // Experience beyond the current level's requirement plays a level-up fill instead of a
            // normal fill.
            if (_currentExperience > nextExp)
            {
                StartAnimationLevelUp();
            }
            else
            {
                _progressPanelPresenter.SetProgress(_currentExperience, nextExp, true);
            }
        }
    }

    private void OnLevelChanged(int currentLevel)
    {
        _currentLevel = currentLevel;
    }
}
