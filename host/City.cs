using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
        { Kind.Warehouse, typeof(WarehouseBehaviourPresenter) },
        { Kind.RadioStation, typeof(RadioStationBehaviourPresenter) }
    };

    /// <summary>
    /// The planter prefab's 1-unit box that taps hit and its child with the watering bonus sprites;
    /// each building's view with its id, its body: a 4-unit box behind it (clear of its door and staff) that taps hit and the tap handling of a building (under its
    /// id); its alerts' point above it, a drop zone on the ground under the box, the behaviour presenter of its kind (a grow house's and a warehouse's
    /// in its inside view, shown while the player is inside; a grow house's planters 1.2 units apart and its jar places in a row before them, a
    /// sell house's jar places in that row clear of its staff, a warehouse's jar places), its empty arrays (staff points, places, cashboxes, a warehouse's storage and conveyor places...) holding as many as its data ever needs; the game zone of a building with a behaviour, a flat trigger on the ground under
    /// it and its door (a sell house's hands out customers and sellers, a grow house's names its staff's tree);
    /// its outside spot; a box that taps hit on each alert icon of the alerts' prefab, hidden until shown; the city presenter over them; the pool
    /// of humans, whose prefab holds a 1-unit box, a drag handle in the world, the human's presenter and those that InitPresenters links to it and to its
    /// controller (asked of the placeholder prefab, each is added once).
    /// </summary>
    public static void Build()
    {
        string json = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<string>("default_city_data") ?? "{}";
        var data = Serialization.Serializer.DeSerializeFromString<CityStaticData>(json);
        GameObject city = Placeholders.Create("City");
        GameObject planter = Resources.Load<GameObject>("_planterPrefab");
        planter.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        Resources.Load<GameObject>("_wateringBonusSprites").GetComponent<WateringBonusSpritesPresenter>().transform.SetParent(planter.transform);
        for (int k = 0; k < data.Buildings.Count; k++)
        {
            var building = data.Buildings[k];
            var levels = data.GetBuildingBehaviour(building)?.Levels ?? new List<BuildingBehaviourType.LevelInfo>();
            data.BuildingsStats.InitialData.MaxContainersData.TryGetValue(building.Type, out int containers);
            var storage = (building.BehaviourDefaultState as WarehouseBehaviourState)?.Storage;
            Placeholders.ArrayLength = levels.SelectMany(l => l.GetType().GetFields().Select(f => f.GetValue(l))).OfType<int>()
                .Append(levels.Count).Append(containers).Append(storage == null ? 1 : Math.Max(storage.Capacity, ConveyorState.CreateEmpty().Capacity)).Max();
            GameObject view = Scenes.Hidden(building.Id, city.transform);
            var presenter = view.AddComponent<BuildingPresenter>();
            Scenes.Set(presenter, "_id", building.Id);
            view.transform.position = new Vector3(-21 + 6 * k, 0, 6);
            GameObject body = Placeholders.Create("Body", view.transform);
            var box = body.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 2, 3);
            box.size = new Vector3(4, 4, 4);
            Scenes.Set(presenter, "_outsideColliders", new Collider[] { box });
            view.transform.Find("_topViewPoint").localPosition = new Vector3(0, 6, 3);
            var drop = view.transform.Find("_dragAndDropZone").GetComponent<DragAndDropZone>();
            drop.DropRectBound = null;
            drop.transform.localPosition = new Vector3(0, 0, 3);
            Scenes.Set(drop, "_groundSize", new Vector2(4, 4));
            var tap = body.AddComponent<InteractiveComponent>();
            Scenes.Set(tap, "_id", building.Id);
            Scenes.Set(tap, "_interactionControllerType", InteractiveComponent.InteractionControllerType.Building);
            foreach (Waypoint door in presenter.OutsidePoints ?? Enumerable.Empty<Waypoint>())
            {
                door.transform.localPosition = new Vector3(0, 0, -3);
            }
            if (Behaviours.TryGetValue(building.Type, out Type behaviour))
            {
                bool inside = building.Type == Kind.Manufacture || building.Type == Kind.Warehouse;
                var part = Placeholders.Create("Behaviour", inside ? Get<GameObject[]>(presenter, "_insideView")[0].transform : view.transform).AddComponent(behaviour);
                var places = (part as GrowHouseBehaviourPresenter)?.GetType().GetField("_planterPlacesInfo", BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; (places != null || part is SellHouseBehaviourPresenter) && i < Placeholders.ArrayLength; i++)
                {
                    if (places != null)
                    {
                        ((PlanterPlaceInfo[])places.GetValue(part))[i].PlanterPosition.localPosition = new Vector3(i % 3 - 1, 0, i / 3 - 1) * 1.2f;
                    }
                    Get<PlacesComponent>(part, "_containerPlaces").Places[i].localPosition = new Vector3(0.6f * i - 1.5f, 0, -2.2f);
                }
                if (part is WarehouseBehaviourPresenter warehouse)
                {
                    JarPlaces(warehouse);
                }
            }
            if (behaviour != null)
            {
                var zone = new GameObject("GameZone");
                zone.transform.SetParent(view.transform, false);
                var trigger = zone.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.center = new Vector3(0, 0, -1.5f);
                trigger.size = new Vector3(3, 0.2f, 6);
                GameZone gameZone = building.Type == Kind.Sell ? zone.AddComponent<SellHouseGameZone>() : zone.AddComponent<GameZone>();
                if (building.Type == Kind.Manufacture)
                {
                    Scenes.Set(gameZone, "_staffBehaviourKey", "growhouse_staff_bt");
                }
                Scenes.Set(presenter, "_gameZone", gameZone);
            }
            Placeholders.ArrayLength = 0;
            OutsideSpots(view.GetComponentInChildren<OutsideWaypointZoneController>(true));
            view.SetActive(true);
        }
        foreach (var alert in Resources.Load<BuildingAlertsComponent>("UI/BuildingAlertSprites").GetComponentsInChildren<BuildingAlertPresenter>(true))
        {
            alert.gameObject.AddComponent<BoxCollider>();
            alert.gameObject.SetActive(false);
        }
        Billboard(city.transform.Find("jail_1"));
        Recon(city.AddComponent<CityPresenter>().Recon);
        GameObject human = Resources.Load<GameObject>("_humanPrefab");
        human.AddComponent<HumanPresenter>();
        foreach (Type part in typeof(HumanPresenter).Assembly.GetTypes().Where(t => !t.IsAbstract && (t == typeof(HumanPresenter)
            || typeof(IPresenter<HumanPresenter>).IsAssignableFrom(t) || typeof(IPresenter<IHuman>).IsAssignableFrom(t))))
        {
            human.GetComponent(part);
        }
        human.GetComponent<BoxCollider>();
        Scenes.Set(human.GetComponent<DragObjectController>(), "_isObjectIn3DSpace", true);
        Scenes.Set(human.GetComponent<DragObjectController>(), "_isAvatarIn3DSpace", true);
        Placeholders.Create("Humans").AddComponent<HumanPoolPresenter>();
    }

    /// <summary>
    /// The city's billboard on a building's side, beside its body, whose presenters link it (a 1.5-unit box that taps hit
    /// and its interactive component with the billboard's controller), named as the ads' rule names it.
    /// </summary>
    private static void Billboard(Transform building)
    {
        GameObject billboard = Placeholders.Create("billboard_1", building);
        billboard.transform.localPosition = new Vector3(3, 3, 3);
        billboard.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
        Scenes.Set(billboard.AddComponent<InteractiveComponent>(), "_interactionControllerType", InteractiveComponent.InteractionControllerType.Billboard);
    }

    /// <summary>
    /// The jars' prefabs, made before their pools: a jar's delivery overlay, a half-unit box a unit tall that taps hit and
    /// a drag handle in the world.
    /// </summary>
    internal static void Jars()
    {
        foreach (string name in new[] { "_containerPrefab", "_conveyorContainerPrefab" })
        {
            GameObject jar = Resources.Load<GameObject>(name);
            jar.AddComponent<WeedContainerDeliveryBehaviour>();
            var box = jar.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.5f, 0);
            box.size = new Vector3(0.5f, 1, 0.5f);
            Scenes.Set(jar.GetComponent<DragObjectController>(), "_isObjectIn3DSpace", true);
        }
    }

    /// <summary>
    /// A warehouse's jar places on the ground before its box, 0.6 units apart in rows a unit apart, the storage's in front
    /// and each conveyor's behind it: each place holds its slot's number and is a half-unit drop zone on the ground. A
    /// conveyor's delivering jar stands before its row's first place.
    /// </summary>
    private static void JarPlaces(WarehouseBehaviourPresenter warehouse)
    {
        var conveyors = Get<ConveyorPresenter[]>(warehouse, "_conveyors");
        for (int row = 1; row <= conveyors.Length; row++)
        {
            Get<Transform>(conveyors[row - 1], "_deliveringPlace").localPosition = new Vector3(-2.1f, 0, row - 3.5f);
        }
        var rows = conveyors.Select(c => Get<ContainerPlace[]>(c, "_places"))
            .Prepend(Get<ContainerPlace[]>(warehouse, "_storagePlaces")).ToList();
        for (int row = 0; row < rows.Count; row++)
        {
            for (int i = 0; i < rows[row].Length; i++)
            {
                ContainerPlace place = rows[row][i];
                place.transform.localPosition = new Vector3(0.6f * i - 1.5f, 0, row - 3.5f);
                Scenes.Set(place, "_queuePosition", i);
                UnityEngine.Object.Destroy(Get<DragAndDropZone>(place, "_dragAndDropZone").gameObject);
                var zone = place.gameObject.AddComponent<DragAndDropZone>();
                zone.DropRectBound = null;
                Scenes.Set(zone, "_groundSize", new Vector2(0.5f, 0.5f));
                Scenes.Set(place, "_dragAndDropZone", zone);
            }
        }
    }

    private static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>
    /// A building's outside spot, where staff wait and people are dragged to: at the street's edge before its door, two
    /// standby points a unit apart and a 4 x 2 drop zone on the ground.
    /// </summary>
    private static void OutsideSpots(OutsideWaypointZoneController outside)
    {
        outside.transform.localPosition = new Vector3(0, 0, -5.5f);
        var points = new Waypoint[2];
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = Placeholders.Create("Standby" + i, outside.transform);
            point.transform.localPosition = new Vector3(i - 0.5f, 0, 0);
            point.AddComponent<StandbyPoint>();
            points[i] = point.AddComponent<Waypoint>();
        }
        Scenes.Set(outside.gameObject.AddComponent<WaypointNode>(), "_waypoints", points);
        var zone = outside.gameObject.AddComponent<DragAndDropZone>();
        zone.DropRectBound = null;
        Scenes.Set(zone, "_groundSize", new Vector2(4, 2));
    }

    /// <summary>
    /// The recon view's routes on the street (IDS geometry): a route through every street node, police waypoints
    /// between its ends, police spawn points every other node; each waypoint gets its StandbyPoint on Init.
    /// </summary>
    private static void Recon(ReconPresenter recon)
    {
        Scenes.Set(recon, "_reconRoutes", new List<ReconRoute> { Route("Route", recon, -24, 6) });
        Scenes.Set(recon, "_policeWaypoints", Route("PoliceWaypoints", recon, -18, 6));
        Scenes.Set(recon, "_policeSpownWaypoints", Route("PoliceSpawn", recon, -24, 12));
    }

    private static ReconRoute Route(string name, ReconPresenter recon, int from, int step)
    {
        var route = Placeholders.Create(name, recon.transform).AddComponent<ReconRoute>();
        var points = new List<Waypoint>();
        for (int x = from; x <= -from; x += step)
        {
            GameObject point = Placeholders.Create(name + x, route.transform);
            point.transform.position = new Vector3(x, 0, 0);
            points.Add(point.AddComponent<Waypoint>());
        }
        Scenes.Set(route, "_waypoints", points);
        return route;
    }
}
