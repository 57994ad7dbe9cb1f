using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data;
using Core.Serialization;
using Gameplay.Infrastructure.Cities.StaticData;
using UnityEngine;
using Kind = GameConstants.BuildingConstants.BuildingType;

// Unity's part: the objects of the "BaseCity" scene, which is not in the repo, as blank placeholders (see Scenes):
// a view per building of the city's static data, read through the game's own resource manager and serializer.
public static class City
{
    private static readonly Dictionary<Kind, Type> Behaviours = new Dictionary<Kind, Type>
    {
        { Kind.Manufacture, typeof(GrowHouseBehaviourPresenter) },
        { Kind.Sell, typeof(SellHouseBehaviourPresenter) },
        { Kind.RadioStation, typeof(RadioStationBehaviourPresenter) }
    };

    /// <summary>
    /// Each building's view with its id and the behaviour presenter of its kind, its empty arrays (staff points, places,
    /// cashboxes...) holding as many as its data ever needs; the city presenter over them; the pool of humans, whose
    /// prefab holds the human's presenter and those that InitPresenters links to it and to its controller (asked of
    /// the placeholder prefab, each is added once).
    /// </summary>
    public static void Build()
    {
        string json = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<string>("default_city_data") ?? "{}";
        var data = Serialization.Serializer.DeSerializeFromString<CityStaticData>(json);
        GameObject city = Placeholders.Create("City");
        foreach (var building in data.Buildings)
        {
            var levels = data.GetBuildingBehaviour(building)?.Levels ?? new List<BuildingBehaviourType.LevelInfo>();
            data.BuildingsStats.InitialData.MaxContainersData.TryGetValue(building.Type, out int containers);
            Placeholders.ArrayLength = levels.SelectMany(l => l.GetType().GetFields().Select(f => f.GetValue(l))).OfType<int>()
                .Append(levels.Count).Append(containers).Append(1).Max();
            GameObject view = Scenes.Hidden(building.Id, city.transform);
            var presenter = view.AddComponent<BuildingPresenter>();
            Scenes.Set(presenter, "_id", building.Id);
            if (Behaviours.TryGetValue(building.Type, out Type behaviour))
            {
                Placeholders.Create("Behaviour", view.transform).AddComponent(behaviour);
            }
            Placeholders.ArrayLength = 0;
            view.SetActive(true);
        }
        city.AddComponent<CityPresenter>();
        GameObject human = Resources.Load<GameObject>("_humanPrefab");
        foreach (Type part in typeof(HumanPresenter).Assembly.GetTypes().Where(t => !t.IsAbstract && (t == typeof(HumanPresenter)
            || typeof(IPresenter<HumanPresenter>).IsAssignableFrom(t) || typeof(IPresenter<IHuman>).IsAssignableFrom(t))))
        {
            human.GetComponent(part);
        }
        Placeholders.Create("Humans").AddComponent<HumanPoolPresenter>();
    }
}
