/*
 * Static entry point that owns the single GameController and drives its lifecycle. Init loads
 * saved state and static data, restores celebrity purchases cached before a reset, clears the
 * temporary cache if the content manifest version changed, then initializes the controller,
 * notifications and views before marking Initialized. Start requires Init; Pause, Resume and
 * SaveState do nothing before it; Dispose tears everything down and clears Controller. Reset asks
 * for confirmation, and on OK it caches purchased celebrity ids and switches the core loop into
 * its reset state, so the next Init on a first-launch state grants them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Toolbox.Debugging;
using Core.Data;
using UnityEngine;
using Notifications;
using TycoonBuilder;

public static class Game
{
    private static NotificationsManager _notificationsManager;
    private static AlertWindowController _resetAlert;

    private static bool _tempFilesClearRequested;

    public static GameController Controller { get; private set; }

    public static readonly Interaction Interaction = Interaction.Create();

    #region Initialization

    private static readonly BoolProperty _initialized = new BoolProperty(false);

    public static IReadOnlyProperty<bool> Initialized {
        get { return _initialized; }
    }

    private static readonly BoolProperty _running = new BoolProperty(false);

    public static IReadOnlyProperty<bool> Running {
        get { return _running; }
    }

    private static IList<string> _purchasedCelebritiesCache;

    public static void Init()
    {
        var sw = new TimeLogger("Game.Init");
        sw.Start();

        Controller = new GameController();
        var state = GameState.Load();
        // This runs before Controller.Init so that the restored humans and bonus slots are part of
        // the state the controller is built from.
        ApplyPurchasedCelebrities(state);

        sw.LogTime("GameState loaded");

        var staticData = GameStaticData.Load();

        sw.LogTime("GameStaticData loaded");

        // The state's field is passed by ref, so the new manifest version is written into the
        // state handed to Controller.Init.
        CheckUsedContentVersion(ref state.UsedManifestVersion);

        // Before initialization RequestTempfilesCleaning only sets the flag, so the pending
        // request is carried out here.
        TryClearTempFiles();

        Controller.Init(state, staticData);

        sw.LogTime("GameController Init");

        _notificationsManager = NotificationsManager.Instance;
        _notificationsManager.InitState(state.NotificationState);

        ViewController.Instance.Init(Controller);

        sw.LogTime("ViewController Init");

        _initialized.Set(true, false);
        sw.Stop();
    }

    public static NotificationState GetNotificationState()
    {
        return _notificationsManager.GetState();
    }

    public static void Start()
    {
        // Start throws unless Init has completed and Dispose has not cleared the controller since.
        if (!_initialized.Value || Controller == null)
            throw new InvalidOperationException("Game is not initialized.");

        Controller.Start();
        ViewController.Instance.StartController();

        _running.Set(true, false);
    }

    public static void Dispose()
    {
        // Without a controller there is nothing to tear down, so repeated Dispose calls return
        // here.
        if (Controller == null)
            return;

        Interaction.Cleanup();

        if (ViewController.Exists)
            ViewController.Instance.DeInit();

        Controller.DeInit();
        NotificationsManager.DeInitStatic();

        _initialized.Set(false, false);
        _running.Set(false, false);
        Controller = null;
    }

    #endregion

    #region Formal

    public static void Reset()
    {
        // One alert controller is reused for repeated Reset calls until the OK handler clears it.
        if (_resetAlert == null)
        {
            _resetAlert = new AlertWindowController();
        }

        _resetAlert.ShowAlert("Reset progress",
            "Are you sure you want to delete your progress and start from the beginning?",
            null, ResetGamePopup_OkHandler, BaseAlertController.AlertType.BtnDelNo);
    }

    public static void Pause()
    {
        if (!_initialized.Value)
            return;

        _running.Set(false, false);
        _notificationsManager.Pause();

        if (Controller != null) 
            Controller.Pause();
    }

    public static void Resume()
    {
        if (!_initialized.Value)
            return;

        _notificationsManager.Resume();

        if (Controller != null) 
            Controller.Resume();

        _running.Set(true, false);
    }

    public static void SaveState()
    {
        if (!_initialized.Value)
            return;

        if (Controller != null)
            Controller.SaveGameState();
    }
    #endregion

    #region private

    private static void ResetGamePopup_OkHandler()
    {
        _resetAlert = null;

        // The ids are read before the reset state wipes progress; ApplyPurchasedCelebrities
        // consumes them on the next Init.
        _purchasedCelebritiesCache = Controller.FetchPurchasedCelebrityIds();

        CoreLoopBehaviour.SetState(CoreLoop.StateName.ResetGame);
    }

    public static GameStaticData GetStaticDataSafe()
    {
        var staticData = Controller.StaticData;
        return staticData;
    }

    private static void ApplyPurchasedCelebrities(GameState state)
    {
        // The cache is applied only to a first-launch state with at least one id; in every other
        // case it is dropped so it cannot leak into a later load.
        if (state == null || !state.IsFirstLaunch || _purchasedCelebritiesCache == null || _purchasedCelebritiesCache.Count == 0)
        {
	        _purchasedCelebritiesCache = null;
            return;
        }
			
        var humans = state.User.Humans.Humans;

        for (int i = 0; i < _purchasedCelebritiesCache.Count; i++)
        {
            var id =_purchasedCelebritiesCache[i];

            // An existing human with the id is updated in place; otherwise a new one is added to
            // the list.
            var humanData = humans.Find(hs => hs.TypeId == id);

            if (humanData == null)
            {
                humanData = new HumanState {TypeId = id};
                humans.Add(humanData);
            }

            humanData.Found = true;
            humanData.IsOpen = true;
            humanData.IsNew = false;
            humanData.Purchased = true;
        }

        // One bonus employee slot per restored celebrity, e.g. three cached ids give three slots.
        state.User.Employees.BonusSlotsCount = _purchasedCelebritiesCache.Count;
        _purchasedCelebritiesCache = null;
    }
	
		public static void RequestTempfilesCleaning()
        {
            _tempFilesClearRequested = true;
			// Before initialization the request stays pending until Init calls TryClearTempFiles.
			if(_initialized.Value)
			{
				TryClearTempFiles();
			}
        }
		
        private static void CheckUsedContentVersion(ref int usedManifestVersion)
        {
            var currentManifestVersion = AppResources.Instance.ResourceManager.ManifestVersion;
            if(currentManifestVersion == usedManifestVersion)
			{
                return;
			}

			usedManifestVersion = currentManifestVersion;
            RequestTempfilesCleaning();
        }

    private static void TryClearTempFiles()
    {
        if (!_tempFilesClearRequested)
        {
            return;
        }

        // The flag is cleared before the attempt, so a failed deletion is not retried until
        // cleaning is requested again.
        _tempFilesClearRequested = false;

        try {
            string tempDir = Application.temporaryCachePath ;

            if (System.IO.Directory.Exists (tempDir)) {
                // The whole temporary cache directory is deleted recursively; any exception is
                // logged by type only and not rethrown.
                System.IO.Directory.Delete (tempDir, true);
                Logger.Warning.Log("Temporary files was successfully cleaned up.");
            }
        } catch (Exception ex) {
            Logger.Error.Log("Failed to clear temporry resources, excpetion type = " + ex.GetType().ToString());
        }
    }

    #endregion
}
