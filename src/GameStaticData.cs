/*
 * Loads the game's static configuration once, through Load, into readonly module fields
 * deserialized from resource strings. Each module comes from LoadModule, which reads a text
 * resource by key and deserializes it. On empty data, a parse failure or a null result, it
 * substitutes a new default instance and logs an error, so no field is left null. City must load
 * before the navigation graph, crossroad and spawn modules, because their resource keys are read
 * from City. These last three loads are timed, and their durations are logged.
 */
using System;
using System.Security.Cryptography;
using Banners.Model;
using Core.Data;
using Core.Serialization;
using DeliverySystem;
using PathfindingSystem;
using PathfindingSystem.Hierarchical;
using PeopleEditor;
using QuestsSystem;
using Toolbox;
using Toolbox.Debugging;
using DeadDrop.Static;
using Gameplay.Infrastructure.Cities.StaticData;
using TutorialSystem;
using TutorialSystem.Models;
using Core.Analytics;

using UnityEngine;

/// <summary>
/// Статические данные игры, не зависящие от состояния игрока
/// </summary>
public class GameStaticData
{
    public readonly QuestsStaticData Quests;
    public readonly InventorySystem.Models.InventoryData Inventory;
    public readonly UserExperienceStaticData Experience;
    public readonly PlantsModels.PlantsStaticData Plants;
    public readonly HumansStaticData Humans;
    public readonly EmployeesData Employees;
    public readonly HumanGeneratorStaticData PeopleStaticData;
	public readonly Celebrities.CelebritiesData Celebrities;
    public readonly BannersStaticData Ads;
    public readonly GameTimeStaticData GameTime;
    public readonly JournalingStaticData Journaling;
    public readonly DemandEconomyStaticData Demands;
    public readonly DeadDropStaticData DeadDropData;
    public readonly ReconStaticData Recon;
    public readonly TutorialData Tutorial;

    public readonly CitizenCrossRoadSystem CitizenCrossRoadStatic;
    public readonly SpawnDestroyCityController SpawnDestroyCityData;
    public readonly CityStaticData City;
    public readonly HierarchicalGraph NavigationGraph;

    /// <summary>
    /// Loading happens in the constructor because readonly fields can only be passed as out
    /// arguments here.
    /// </summary>
    private GameStaticData()
    {
        LoadModule(out Ads, "banners_data");
        LoadModule(out Quests, "quest_prototypes");
        LoadModule(out Inventory, "inventory_data");
        LoadModule(out Experience, "experience_data");
        LoadModule(out Plants, "plants_data");
        LoadModule(out Humans, "humans_data");
        LoadModule(out Employees, "team_data");
        LoadModule(out Celebrities, "celebrities_data");
        LoadModule(out Demands, "demands_data");
        LoadModule(out DeadDropData, "deaddrop_data");
        LoadModule(out Tutorial, "tutorial_data");
        // Uses the type's own Load rather than LoadModule, so it gets no fallback from this class.
        PeopleStaticData = HumanGeneratorStaticData.Load();


        LoadModule(out City, "default_city_data");
        LoadModule(out GameTime, "game_time_data");
        LoadModule(out Journaling, "journaling_data");
        LoadModule(out Recon, "recon_data");

        TimeLogger timer = new TimeLogger("Deserialize ",false);
        timer.Start();


        // These keys come from City; if City fell back to a default instance, that instance's key
        // values are used as they are.
        LoadModule(out NavigationGraph, City.NavigationGraphKey);
        timer.LogTime("Deserialize graph");
        LoadModule(out CitizenCrossRoadStatic, City.CitizenCrossRoadSystemKey);
        timer.LogTime("Deserialize crossroad");
        LoadModule(out SpawnDestroyCityData, City.SpawnDestroyCityKey);
        timer.LogTime("Deserialize spawn");

        timer.Stop();
    }

    public static GameStaticData Load()
    {
        GameStaticData result = new GameStaticData();

        return result;
    }

    /// <summary>
    /// The class and new() constraints allow both the null check and the creation of a default
    /// instance.
    /// </summary>
    private static void LoadModule<TModule>(out TModule module, string resKey) where TModule : class, new()
    {
        IResourceManager rm = MonoSingleton<AppResources>.Instance.ResourceManager;
        ISerializer s = Serialization.Serializer;

        string data = rm.Evaluate<string>(resKey);
        module = null;

        // Null or empty text skips deserialization and goes straight to the fallback.
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                module = s.DeSerializeFromString<TModule>(data);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        // Module is still null here after empty data, a caught exception or a deserializer
        // returning null.
        if (module != null) return;

        module = new TModule();
        Logger.Error.LogFormat(
            "GameStaticData",
            "Failed to load StaticData module {0} by resource key {1}, " + "missing or corrupted data. " + "Replacing with default.",
            typeof(TModule).Name, resKey);
    }
}
