/*
 * Game state that loads InGameScene and then BaseCity, and then starts the game while a loading
 * window shows progress. Start subscribes to the state machine, and the chain then runs through
 * scene loaded, the city loading coroutine, city loaded and FinishLoading, each step raising
 * progress. Once the city is loaded a periodic save is scheduled. End unsubscribes, cancels that
 * save, disposes the game and the city controller, and stops coroutines on the Director.
 */
using UnityEngine;
using StateMachineNameSpace;
using CoreLoop;
using System.Collections;
using Core.Data;
using UnityEngine.SceneManagement;
using Toolbox.Debugging;

public class InGameState : State
{
    private const string kDownloadingTextFormat = "LOADING  {0} %";

    CitiesController _citiesController;
    LoadingUIController _loadingUIController;

    readonly TimeLogger _time;

    public InGameState(StateMachine machine) : base(machine)
    {
        _name = StateName.InGame.ToString();
        _time = new TimeLogger(this);
    }

    public override void Start()
    {
        _time.LogTime();

        _loadingUIController = new LoadingUIController();
        _loadingUIController.ShowLoadingWindow();

        ShowProgress(0);

        // The city-loaded handler must be attached before any scene or city loading starts.
        InitCitiesController();
        SubscribeStateMachine();
        LoadBaseScene();
    }

    public override void Pause(bool pause)
    {
        if(pause)
        {
            Game.Pause();
        }
        else
        {
            Game.Resume();
        }
    }

    public override void End()
    {
        GameStateMachine gsm = (GameStateMachine)_stateMachine;
        gsm.OnLevelWasLoadedEvent -= OnLevelWasLoaded;

        // Each singleton is checked for existence before use during teardown.
        if (MonoSingleton<Director>.Exists)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_saveKey);

        // Reuses the existing loading controller, or creates one if Start never ran.
        _loadingUIController = _loadingUIController ?? new LoadingUIController();
        _loadingUIController.ShowLoadingWindow();

        if (MonoSingleton<WindowsPool>.Exists)
            MonoSingleton<WindowsPool>.Instance.ClearWindowsList(false);
       
        Game.Dispose();

        if (_citiesController != null)
        {
            _citiesController.OnCityWasLoadedEvent -= OnCityWasLoaded;
            _citiesController.Destroy();
            _citiesController = null;
        }

        if (MonoSingleton<Director>.Exists)
            MonoSingleton<Director>.Instance.StopAllCoroutines();

        if(MonoSingleton<AppResources>.Exists)
            MonoSingleton<AppResources>.Instance.Dispose();
    }

    #region Init

    void InitCitiesController()
    {
        _citiesController = new CitiesController();
        _citiesController.OnCityWasLoadedEvent += OnCityWasLoaded;
    }

    void SubscribeStateMachine()
    {
        GameStateMachine gsm = (GameStateMachine)_stateMachine;
        // End also runs when the state machine raises OnDestroyEvent.
        gsm.OnDestroyEvent += End;
        gsm.OnLevelWasLoadedEvent += OnLevelWasLoaded;
    }

    void LoadBaseScene()
    {
        // If the scene is already active no load event will come, so the handler is called
        // directly.
        if (SceneManager.GetActiveScene().name == "InGameScene")
            OnLevelWasLoaded(1);
        else
            SceneManager.LoadSceneAsync("InGameScene");
    }
    #endregion

    #region Events

    void OnLevelWasLoaded(int level)
    {
        _time.LogTime("InGame scene loaded");

        MonoSingleton<WindowsPool>.Instance.ClearWindowsList(true);

		_loadingUIController = new LoadingUIController();
        _loadingUIController.ShowLoadingWindow();

        ShowProgress(0.25f);

        MonoSingleton<Director>.Instance.StartCoroutine(LoadCityImpl());
    }

    IEnumerator LoadCityImpl()
    {
        // Waits one frame after the scene load before loading the city.
        yield return null;

        ShowProgress(0.5f);

        _time.LogTime();

        _citiesController.LoadCity("BaseCity");
    }

    void OnCityWasLoaded(string cityName)
    {
        _time.LogTime(cityName + " Loaded");

        ShowProgress(0.75f);

		MonoSingleton<Director>.Instance.StartCoroutine(FinishLoading());

        // Calls SaveGameState repeatedly with kSaveFrequency as the interval; End removes it using
        // _saveKey.
        _saveKey = MonoSingleton<Director>.Instance.Scheduler.ScheduleUpdate(SaveGameState, kSaveFrequency);
    }

    #endregion
    IEnumerator FinishLoading()
    {
        ShowProgress(0.9f);

        yield return null;

        _time.LogTime();

        Game.Init();

        _time.LogTime("Game Inited");

        ShowProgress(1);

        yield return null;

        _time.LogTime();

        Game.Start();

        _time.LogTime("Game Started");

        _time.PurgeMessages();

        _loadingUIController.HideLoadingWindow();

        TrackGameStarted();
    }

    void ShowProgress(float progress)
    {
        const float percentsConstant = 0.8f;
        const float potentialDigitsConstant = 100f;

        // Maps 0..1 onto 0.8..1.0, continuing after InitState's 0..0.8 range; for example, 0 shows
        // LOADING 80 % and 1 shows LOADING 100 %.
        var loadingProgress = percentsConstant + progress * (1 - percentsConstant);
        var integerPercentsToShow = (int)(loadingProgress * potentialDigitsConstant);

        _loadingUIController.ShowProgress(loadingProgress, string.Format(kDownloadingTextFormat, integerPercentsToShow));
    }

	/// <summary>
	/// Interval passed to ScheduleUpdate for periodic saves.
	/// </summary>
	private float kSaveFrequency = 30.0f;
	private uint _saveKey;
	private void SaveGameState()
	{
		Game.SaveState();
	}

    void TrackGameStarted()
    {
        MonoSingleton<AppAnalyticTracker>.Instance.TrackGameStarted();
    }
}
