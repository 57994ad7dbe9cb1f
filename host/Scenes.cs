using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Unity's part: the objects of the scenes that the code loads, which are not in the repo, as blank placeholders (see
// UnityEngine.Placeholders), built when SceneManager loads their scene. The first scene's object is made by Program.
public static class Scenes
{
    public static void Install()
    {
        Placeholders.RuntimeOnly.Add(typeof(HumanPresenter));
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        switch (scene.name)
        {
            case "LoadingScene":
                Canvas();
                break;
            case "InGameScene":
                Transform canvas = Canvas();
                GameObject hud = Placeholders.Create("HUDPanel", canvas);
                hud.AddComponent<InGameHUDController>();
                hud.AddComponent<QuestsRewardNotificationController>();
                Placeholders.Create("Banners", canvas).AddComponent<BannersPresenter>();
                Placeholders.Create("DynamicButtonsPanel", canvas).AddComponent<DynamicButtonsPanelPresenter>();
                Singletons();
                GameObject camera = Placeholders.Create("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                camera.AddComponent<CameraBehaviour>();
                break;
            case "BaseCity":
                City.Build();
                break;
        }
    }

    /// <summary>
    /// The main canvas with a hidden view per window presenter (a WindowType's view, the sale progress window...), named
    /// after it without "Presenter"; an event system.
    /// </summary>
    private static Transform Canvas()
    {
        GameObject canvas = Placeholders.Create("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        foreach (Type presenter in typeof(ViewPresenter).Assembly.GetTypes()
            .Where(t => typeof(ViewPresenter).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("WindowPresenter")))
        {
            Hidden(presenter.Name.Substring(0, presenter.Name.Length - "Presenter".Length), canvas.transform).AddComponent(presenter);
        }
        Placeholders.Create("EventSystem").AddComponent<EventSystem>();
        return canvas.transform;
    }

    /// <summary>
    /// The singletons with serialized references are scene objects (the others are made on demand); the jars' pool
    /// gets the prefab that the buildings' views name _containerPrefab.
    /// </summary>
    private static void Singletons()
    {
        var singletons = typeof(ViewPresenter).Assembly.GetTypes()
            .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
            .Where(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && typeof(Object).IsAssignableFrom(f.FieldType)))
            .Select(t => Hidden(t.Name, null).AddComponent(t)).ToList();
        Set(singletons.OfType<ContainerObjectsPool>().Single(), "_weedContainerPrefab", Resources.Load<GameObject>("_containerPrefab"));
        singletons.ForEach(s => s.gameObject.SetActive(true));
    }

    internal static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>An inactive placeholder: what is added to it wakes when it is shown.</summary>
    internal static GameObject Hidden(string name, Transform parent)
    {
        GameObject go = Placeholders.Create(name, parent);
        go.SetActive(false);
        return go;
    }
}
