/*
 * Lazily loads an ObjectsDataConfig, which holds name lists for buildings, humans, plants and
 * human spine data. It evaluates a string from the app's resource manager and deserializes it. The
 * class also holds the Resources path constants for the object data folders. The Config property
 * keeps the first loaded result, so the resource manager must be ready before Config is first
 * read.
 */
using System.Collections.Generic;
using Core.Serialization;
using UnityEngine;


public class ObjectsDataConfig
{
    public List<string> Buildings = new List<string>();
    public List<string> Humans = new List<string>();
    public List<string> Plants = new List<string>();
    public List<string> HumanSpine = new List<string>();
}

public static class ConfigLoader
{
    private const string LogSenderName = "ConfigLoader";
    private const string ObjectDataConfigKey = "ObjectsDataConfig";
    private const string ObjectsDataConfigPath = "GameData/ObjectsDataConfig";
    private const string ConfigResourcePath = "Configuration/config";

    private const string ResourcesFolder = "Resources/";

    //data resources
    public const string DataResourcePath = "GameData/GameObjectsData/";
    public const string BuildingsDataResourcesPath = DataResourcePath + "Buildings";
    /// <summary>
    /// The Folder constants add the Resources/ prefix and a trailing slash, while the Path
    /// constants have neither. For example, BuildingsDataResourcesFolder is
    /// Resources/GameData/GameObjectsData/Buildings/ and BuildingsDataResourcesPath is
    /// GameData/GameObjectsData/Buildings.
    /// </summary>
    public const string BuildingsDataResourcesFolder = ResourcesFolder + BuildingsDataResourcesPath + "/";
    public const string HumansDataResourcesPath = DataResourcePath + "HumansV2";
    public const string HumansDataResourcesFolder = ResourcesFolder + HumansDataResourcesPath + "/";
    public const string PlantsDataResourcesPath = DataResourcePath + "Plants";
    public const string PlantsDataResourcesFolder = ResourcesFolder + PlantsDataResourcesPath + "/";
    private const string StrainsDataResourcesPath = "GameData/Strains/";
    private const string HumanSpineOriginDataResourcesPath = "Spine/Human/OriginData";

    private static readonly string AppDataPath = Application.dataPath + "/";

    private static ObjectsDataConfig _config;

    public static ObjectsDataConfig Config
    {
        // The result is cached on first access, but a null result from deserialization is not
        // cached, so the next read tries the load again.
        get { return _config ?? (_config = LoadObjectsDataConfig()); }
    }

    private static ObjectsDataConfig LoadObjectsDataConfig()
    {
        // The string comes from the resource manager's IDynamicContext under the ObjectsDataConfig
        // key, not from a file read here.
        var configString = ((Core.Data.IDynamicContext)MonoSingleton<Core.Data.AppResources>.Instance.ResourceManager).Evaluate<string>(ObjectDataConfigKey);
        var cfg = Serialization.Serializer.DeSerializeFromString<ObjectsDataConfig>(configString);
        return cfg;
    }
}
