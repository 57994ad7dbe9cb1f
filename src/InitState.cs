/*
 * First game state: it makes sure the loading scene is active, clears windows, scheduled tasks,
 * notification observers and object pools, then loads content through ContentLoader while showing
 * progress. When content loads it builds the emoji pool, loads static configs and moves to the
 * InGame state; if loading fails it logs the failure and stays in this state.
 */
using CoreLoop;
using StateMachineNameSpace;
using UnityEngine;
using System.Threading;
using System.Collections;
using UnityEngine.SceneManagement;
using Toolbox.Debugging;
using System.Collections.Generic;
using Core.Data;

public class InitState : State, IResourceDependent
{
    private const string kLoadingSceneName = "LoadingScene";
    private const string kDownloadingTextFormat = "LOADING  {0} %";
    /// <summary>
    /// Content loading fills the first 80 % of the progress bar; InGameState shows the remaining 20
    /// %.
    /// </summary>
    private const float kProgressMultiplier = 0.8f;
    private const string TextAssetsCopiedPlayerPrefsKey = "textAssetsCopiedPlaerPrefsKey";

    ContentLoader _contentLoader;
    StaticDataLoader _staticDataLoader;
    LoadingUIController _loadingUIController;
    
    MonoBehaviour _coroutinesExecutor;

    readonly TimeLogger _time;

    public InitState(StateMachine machine) : base(machine)
    {
        _name = StateName.Init.ToString();
        _coroutinesExecutor = MonoSingleton<Director>.Instance;
        _time = new TimeLogger(this);
        // Caps worker threads at core count plus 10 and I/O completion threads at core count plus
        // 5; for example, 4 cores give 14 and 9.
        ThreadPool.SetMaxThreads(System.Environment.ProcessorCount + 10, System.Environment.ProcessorCount + 5);
    }

    public override void Start()
    {
        _coroutinesExecutor.StartCoroutine(LoadingCoroutine());
    }

    public IEnumerator LoadingCoroutine()
    {
        var currScene = SceneManager.GetActiveScene();

        // Loads the loading scene only when it is not already active, and waits for that load to
        // finish.
        if (currScene.name != kLoadingSceneName)
            yield return SceneManager.LoadSceneAsync(kLoadingSceneName);

		yield return new WaitForEndOfFrame();

        MonoSingleton<WindowsPool>.Instance.ClearWindowsList(true);
        // Clears leftovers from a previous session, such as after ResetGameState, before new
        // content is loaded.
        MonoSingleton<Director>.Instance.Scheduler.UnScheduleAll();

		NotificationScripts.NotificationCenter.Instance.RemoveAllObservers();

		ObjectPoolManager.Cleanup();

		yield return new WaitForEndOfFrame();

		_time.Start();

        _staticDataLoader = new StaticDataLoader();

        MonoSingleton<AppResources>.Instance.Cleanup();
        _loadingUIController = new LoadingUIController();
        _loadingUIController.ShowLoadingWindow();

        TrackGameLaunched();
        StartNotifications();

        ApplicationEntity.ApplicationSettings appSettings = ApplicationEntity.Settings;
        Logger.Info.Log(this, "Current AppVersion: " + appSettings.AppVersion);
        
        // UseOnlyLocalData makes the loader skip remote content and use the bundled manifest.
        _contentLoader = new ContentLoader(appSettings.AppVersion,
            appSettings.UseOnlyLocalData,
            ApplicationEntity.Platform);
        _coroutinesExecutor.StartCoroutine(_contentLoader.Load(OnLoadingProgressUpdated, OnContentLoaded));
	}

    private void OnContentLoaded(bool result)
    {
        // No transition happens on failure, so the loading window is not hidden.
        if (!result)
        {
            Logger.Error.Log(this, "No content loaded. Sorry. =(");
            return;
        }

        // A positive count means some resources came from remote entries, so temp file cleaning is
        // requested.
        if(_contentLoader.OriginResourcesCount > 0)
        {
            Game.RequestTempfilesCleaning();
            Logger.Warning.Log(this, "Remote resources count = " + _contentLoader.OriginResourcesCount);
        }

        _time.LogTime("Content has been loaded");

        // The emoji pool and configs are built only after content is loaded and before switching
        // to InGame.
        CreateEmojiPool();

        _staticDataLoader.LoadAllConfigs();

        _time.LogTime("Content pre-processed");

        _time.Stop();
        LoadNextState();

    }

    void OnLoadingProgressUpdated(float newProgress)
    {
        // Example: loader progress 0.5 shows LOADING 40 %.
        var loadingProgress = newProgress * kProgressMultiplier;
        var integerPercentsToShow = (int)(loadingProgress * 100);
        _loadingUIController.ShowProgress(loadingProgress, string.Format(kDownloadingTextFormat, integerPercentsToShow));
    }

    void LoadNextState()
    {
        _stateMachine.GoToState(CoreLoop.StateName.InGame.ToString());
    }

    public override void End()
    {

    }

    void UnloadTextAssets(TextAsset[] assets)
    {
        for(int i = 0; i < assets.Length; i++)
        {
            Resources.UnloadAsset(assets[i]);
        }
    }

    void CreateEmojiPool()
    {
        // Pool sizes come from the EmojiData resource; the prefab is loaded from the Resources
        // path Emoji/Emoji.
        var emojiData = LegacyResourceManager.LoadResourcesForObject<EmojiData>("EmojiData", "Emoji/");
        var emojiPrefab = Resources.Load("Emoji/Emoji") as GameObject;
        ObjectPoolManager.CreatePool(emojiPrefab, emojiData.initPoolSize, emojiData.maxPoolSize);
    }

    void TrackGameLaunched()
    {
        MonoSingleton<AppAnalyticTracker>.Instance.TrackGameLaunched();
    }

    void StartNotifications()
    {
        var notificationsManager = Notifications.NotificationsManager.Instance;
    }
    #region IResourceDependent implementation
    public IEnumerable<string> GetResourceDependencies()
    {
        // Declares no resource dependencies.
        return new string[0];
    }
    #endregion
}
