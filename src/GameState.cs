/*
 * Loads and saves the whole player state as one JSON file at
 * Application.persistentDataPath/State/gamestate.json. Load first tries that file and, when this
 * yields null, deserializes the default state stored in the resource manager under a fixed key. A
 * state read from the file gets IsFirstLaunch false and any missing tutorial-button or recon part
 * filled in, while the default state gets IsFirstLaunch true. Save writes indented JSON and
 * ResetCurrent deletes the file, so the next Load falls back to the default.
 */
using PlayFab.Json;
using System;
using System.IO;
using Banners.Model;
using Core.Analytics;
using Core.Data;
using Core.Serialization;
using DeliverySystem;
using InventorySystem;
using JetBrains.Annotations;
using Journaling;
using Notifications;
using PlantsModels;
using QuestsSystem;
using DeadDrop.Models;
using PurchaseSystem;

using UnityEngine;

using Random = UnityEngine.Random;

public class GameState
{
    #region Constants

    private const string kDefaultStateKey = "gamestate_default";

    private const string kStateFolder = "State";
    private const string kFileName = "gamestate.json";

    #endregion

    // main game state components
    public UserState User;
    public CityState City;
    public BannersState AdsState;
    public AnalyticsState AnalyticsState;
    public MarketDemandsJournalState MarketDemandsJournalState;


    public GameTimeState GameTime;

    public TutorialState Tutorial;
    public TutorialButtonState TutorialButton;

    public ReconState ReconState;

    public NotificationState NotificationState;

    public bool IsTutorialEnable;

    /// <summary>
    /// Within this class it is set only in LoadCurrent (false), LoadDefault (true) and
    /// ResetFirstLaunch (false).
    /// </summary>
    public bool IsFirstLaunch { get; private set; }
    
    [HideInInspector]
    public int UsedManifestVersion;

    /// <summary>
    /// Rebuilt on each access by combining the persistent data path with the State folder and the
    /// file name.
    /// </summary>
    private static string GameStateFilePath
    {
        get
        {
            var statePath = Path.Combine(Application.persistentDataPath, kStateFolder);
            return Path.Combine(statePath, kFileName);
        }
    }

    /// <summary>
    /// Загружает сохраненное состояние игры, или дефолтное состояние, если нет сохранения
    /// </summary>
    /// <returns></returns>
    public static GameState Load()
    {
        // A missing, unreadable or null saved state switches to the default without the caller
        // being told.
        return LoadCurrent() ?? LoadDefault();
    }

    /// <summary>
    /// Сохраняет текущее состояние игры
    /// </summary>
    /// <param name="state"></param>
    public static void Save([NotNull] GameState state)
    {
        // Any failure is logged and swallowed, so callers cannot tell from this method whether the
        // write succeeded.
        try
        {
            Serialization.Serializer.SerializeToFile(state, GameStateFilePath, Formatting.Indented);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Сброс сохраненного состояния (вместо сброса лучше передать дефолтное состояние в метод <see cref="Save"/>)
    /// </summary>
    public static void ResetCurrent()
    {
        // After deletion, the next Load finds no file and returns the default state.
        if (File.Exists(GameStateFilePath)) File.Delete(GameStateFilePath);
    }

    /// <summary>
    /// Загружает актуальное состояние игры. Если сохранение отсутствует возвращает null.
    /// </summary>
    private static GameState LoadCurrent()
    {
        GameState result = null;

        // A missing directory, a missing file or an isolated-storage error is ignored without
        // logging, and any other exception is logged. In each of these cases result stays null,
        // and Load falls back to the default.
        try
        {
            if (File.Exists(GameStateFilePath))
            {
                result = Serialization.Serializer.DeSerializeFromFile<GameState>(GameStateFilePath);
            }
        }
        catch (DirectoryNotFoundException)
        {
        }
        catch (FileNotFoundException)
        {
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException)
        {
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }

        if (result != null)
        {
            result.IsFirstLaunch = false;

            // Saves lacking these parts get fresh instances, so code using them needs no null
            // checks.
            if (result.TutorialButton == null)
            {
                result.TutorialButton = new TutorialButtonState();
            }

            if (result.ReconState == null)
            {
                result.ReconState = new ReconState();
            }
        }

        return result;
    }

    /// <summary>
    /// Возвращает состояние игры по дефолту 
    /// </summary>
    private static GameState LoadDefault()
    {
        GameState result = null;

        // Unlike LoadCurrent, this has no exception handling, so a failure to read or parse the
        // default state reaches the caller of Load.
        IResourceManager resourceManager = MonoSingleton<AppResources>.Instance.ResourceManager;
        string stateText = resourceManager.Evaluate<string>(kDefaultStateKey);
        result = Serialization.Serializer.DeSerializeFromString<GameState>(stateText);

        result.IsFirstLaunch = true;

        return result;
    }

    public void ResetFirstLaunch()
    {
        IsFirstLaunch = false;
    }
}
