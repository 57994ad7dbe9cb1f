using System;
using System.Linq;
using System.Reflection;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Unity's part: the objects of the scenes that the code loads, which are not in the repo, as blank placeholders (see
// UnityEngine.Placeholders), built when SceneManager loads their scene. The first scene's object is made by Program.
public static class Scenes
{
    public static void Install()
    {
        Placeholders.RuntimeOnly.Add(typeof(HumanPresenter));
        Placeholders.RuntimeOnly.Add(typeof(PlantPresenter));
        Placeholders.RuntimeOnly.Add(typeof(BuildingAlertsSpritesPresenter));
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
                MainCamera();
                Transform canvas = Canvas();
                canvas.gameObject.AddComponent<IXRIRA.UI.UIRoot>();
                GameObject hud = Placeholders.Create("HUDPanel", canvas);
                hud.AddComponent<InGameHUDController>();
                hud.AddComponent<QuestsRewardNotificationController>();
                Placeholders.Create("Banners", canvas).AddComponent<BannersPresenter>();
                Placeholders.Create("DynamicButtonsPanel", canvas).AddComponent<DynamicButtonsPanelPresenter>();
                Placeholders.Create("ProcessResultAnimationPanel", canvas).AddComponent<ProcessResultAnimationPanelController>();
                PickupPanel(canvas);
                Tutorial(canvas);
                Set(hud.GetComponent<InGameHUDController>(), "_buildingInsideStateVisiblePanels",
                    new System.Collections.Generic.List<ViewPresenter> { Hidden("Bin", hud.transform).AddComponent<BinPresenter>() });
                Singletons();
                QuestNotification(hud);
                break;
            case "BaseCity":
                City.Build();
                Placeholders.Create("DebugInfo").AddComponent<DebugInfoController>();
                break;
        }
    }

    /// <summary>
    /// The city's orthographic camera, looking down at 45 degrees from 100 units (its outside distance) at the
    /// street's middle; it may move over 120 x 100 units of ground. Made first: the input keeps the main camera it finds.
    /// </summary>
    private static void MainCamera()
    {
        GameObject camera = Hidden("Main Camera", null);
        camera.tag = "MainCamera";
        Camera view = camera.AddComponent<Camera>();
        view.orthographic = true;
        view.orthographicSize = 15f;
        camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        CameraBehaviour behaviour = camera.AddComponent<CameraBehaviour>();
        Set(behaviour, "_previousOnMapCameraPosition", new Vector3(0f, 0f, 3f) - camera.transform.forward * 100f);
        Set(behaviour, "_moveArea", new Rect(-60f, -45f, 120f, 100f));
        camera.SetActive(true);
    }

    /// <summary>
    /// The main canvas with a hidden view per window presenter (a WindowType's view, the sale progress window...),
    /// named after it without "Presenter"; the building and radio station windows with a slot per staff place (3), the collection's pack
    /// (1), the item card's and inventory's stat slots (5), the character card's item slots (clothes, hand item), the
    /// sorting window's toggles (3); the strain picker's seed slots; the linking window's cells; a blank instance of each
    /// asset (ScriptableObject) that a view names, a content in each scroll, a rect to each list and its elements, the
    /// case opening's four start cards, the collection's tab panel on the dead-drop tab's case canvas, the close buttons of
    /// the collection, quest, info, item, seed and person card windows, a collection element's buff slots (4), the
    /// shop's and collection's sub-tabs set to their category; the camera of the UI; an event system.
    /// </summary>
    private static Transform Canvas()
    {
        GameObject canvas = Placeholders.Create("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        GameObject uiCamera = Placeholders.Create("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.AddComponent<Camera>();
        foreach (Type presenter in typeof(ViewPresenter).Assembly.GetTypes()
            .Where(t => typeof(ViewPresenter).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("WindowPresenter")))
        {
            Placeholders.ArrayLength = presenter == typeof(BuildingInfoWindowPresenter) || presenter == typeof(RadioStationInfoWindowPresenter) ? 3 : presenter == typeof(CollectionWindowPresenter) ? 1
                : presenter == typeof(ItemCardWindowPresenter) || presenter == typeof(InventoryWindowPresenter) ? 5 : presenter == typeof(CharacterInfoWindowPresenter) ? 2
                : presenter == typeof(ConveyorSortingWindowPresenter) ? 3 : 0;
            Hidden(presenter.Name.Substring(0, presenter.Name.Length - "Presenter".Length), canvas.transform).AddComponent(presenter);
        }
        Placeholders.ArrayLength = 0;
        var itemSlots = canvas.GetComponentInChildren<CharacterInfoWindowPresenter>(true).GetComponentsInChildren<CharacterItemButtonPresenter>(true);
        Set(itemSlots[0], "_humanAssigment", GameConstants.Items.HumanAssignment.Clothes);
        Set(itemSlots[1], "_humanAssigment", GameConstants.Items.HumanAssignment.HandItems);
        PlantSlots(canvas.GetComponentInChildren<ProductSelectWindowPresenter>(true));
        SortButtons(canvas.GetComponentInChildren<StaffWindowPresenter>(true));
        SortButtons(canvas.GetComponentInChildren<JailHospitalInfoWindowPresenter>(true));
        LinkingCells(canvas.GetComponentInChildren<WarehouseLinkingWindowPresenter>(true));
        DeadDropCase(canvas.GetComponentInChildren<CollectionWindowPresenter>(true));
        CloseButton<CollectionWindowPresenter>(canvas, w => w.HideCollectionWindow());
        CloseButton<QuestWindowPresenter>(canvas, w => w.HideQuestWindow());
        CloseButton<InfoWindowPresenter>(canvas, w => w.HideWindow());
        CloseButton<ItemCardWindowPresenter>(canvas, w => w.HideCardWindow());
        CloseButton<SeedCardWindowPresenter>(canvas, w => w.HideSeedCardWindow());
        CloseButton<CardWindowPresenter>(canvas, w => w.HideOnTap());
        foreach (MonoBehaviour view in canvas.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (FieldInfo f in view.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && f.GetValue(view) == null))
            {
                f.SetValue(view, ScriptableObject.CreateInstance(f.FieldType));
            }
        }
        foreach (ScrollRect scroll in canvas.GetComponentsInChildren<ScrollRect>(true).Where(s => !s.content))
        {
            scroll.content = Placeholders.Create("Content", scroll.transform).AddComponent<RectTransform>();
        }
        foreach (CustomUiScrollView list in canvas.GetComponentsInChildren<CustomUiScrollView>(true).Where(l => !(l.transform is RectTransform)))
        {
            list.gameObject.AddComponent<RectTransform>();
        }
        Resources.Load<GameObject>("_elementPrefab").AddComponent<RectTransform>();
        foreach (CaseAnimatorController cases in canvas.GetComponentsInChildren<CaseAnimatorController>(true))
        {
            // Four start cards, a button each; hidden reveal cards, one per card of a rarity that a case deals (3 common,
            // 1 special, 1 rare), each with its presenter, which answers to this controller, and a flight clip that ends
            // with the event that lands it; the fronts' rarity sprites (3 of each) and the item front's stat slots (4).
            object field(string name) => typeof(CaseAnimatorController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cases);
            var cards = (System.Collections.Generic.List<Animator>)field("_startCardsAnimators");
            cards.AddRange(Enumerable.Range(0, 4).Select(i =>
            {
                GameObject card = Placeholders.Create("StartCard" + i, cases.transform);
                card.AddComponent<Button>().onClick.AddListener(() => cases.OnCardClick(i));
                return card.AddComponent<Animator>();
            }));
            var flight = new AnimationClip();
            flight.AddEvent(new AnimationEvent { functionName = "OnFinishFly", time = 1f });
            Placeholders.RuntimeOnly.Add(typeof(CaseAnimatorController));
            Animator reveal(GameObject card)
            {
                card.SetActive(false);
                Set(card.AddComponent<CaseCardPresenter>(), "_caseController", cases);
                Animator animator = card.GetComponent<Animator>();
                animator.runtimeAnimatorController = new RuntimeAnimatorController(flight);
                return animator;
            }
            ((System.Collections.Generic.List<Animator>)field("_showCardsAnimatorsCommon"))
                .AddRange(Enumerable.Range(0, 3).Select(i => reveal(Placeholders.Create("CommonCard" + i, cases.transform))));
            ((System.Collections.Generic.List<Animator>)field("_showCardsAnimatorsSpecial")).Add(reveal(Placeholders.Create("SpecialCard", cases.transform)));
            reveal(((Animator)field("_showCardsAnimatorsRare")).gameObject);
            Placeholders.RuntimeOnly.Remove(typeof(CaseAnimatorController));
            Placeholders.ArrayLength = 4;
            ((GameObject)field("_frontImagesItemPrefabs")).GetComponent<ItemDeadDropCardPresenter>();
            Placeholders.ArrayLength = 0;
            foreach (string front in new[] { "_frontImagesSeedPrefabs", "_frontImagesItemPrefabs", "_frontImagesPersonPrefabs", "_frontImagesMoneyPrefabs" })
            {
                RarityCardPresenter rarity = ((GameObject)field(front)).GetComponent<RarityCardPresenter>();
                foreach (string sprites in new[] { "_frames", "_backs", "_lanes" })
                {
                    Set(rarity, sprites, new System.Collections.Generic.List<Sprite>(new Sprite[3]));
                }
            }
        }
        Placeholders.ArrayLength = 4;
        Resources.Load<GameObject>("_itemElementPrefab").GetComponent<ItemCollectionElementPresenter>();
        Placeholders.ArrayLength = 0;
        foreach (var items in canvas.GetComponentsInChildren<CollectionItemsPresenter>(true))
        {
            Set(items, "_categories", Enum.Parse<ItemCategories>(Sub(items.name, "HandItem", "Outfit", "BuildingEquipment")));
        }
        foreach (var shop in canvas.GetComponentsInChildren<ItemsShopWindowPresenter>(true))
        {
            Set(shop, "_itemsType", Enum.Parse<ItemsShopWindowPresenter.eItemType>(Sub(shop.name, "Items", "Outfits", "Equipment")));
        }
        Placeholders.Create("EventSystem").AddComponent<EventSystem>();
        return canvas.transform;
    }

    /// <summary>A window's close button ("CloseButton"; the person's card's is the card, which a tap closes), whose click calls its handler.</summary>
    private static void CloseButton<T>(GameObject canvas, Action<T> handler) where T : Component
    {
        T window = canvas.GetComponentInChildren<T>(true);
        Placeholders.Create("CloseButton", window.transform).AddComponent<Button>().onClick.AddListener(() => handler(window));
    }

    /// <summary>The linking window's scroll element: a cell (its presenter, which is its select button) in a slot.</summary>
    private static void LinkingCells(WarehouseLinkingWindowPresenter window)
    {
        GameObject slot = Resources.Load<GameObject>("_linkingSlotPrefab");
        slot.AddComponent<RectTransform>();
        GameObject cell = Resources.Load<GameObject>("_linkingCell");
        cell.AddComponent<RectTransform>();
        Set(cell.AddComponent<WarehouseLinkingItemPresenter>(), "_selectButton", cell.AddComponent<UIButtonPresenter>());
        cell.transform.SetParent(slot.transform);
        ((CustomUiScrollView)typeof(WarehouseLinkingWindowPresenter).GetField("_customScroll", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(window)).SetPrefab(slot);
    }

    /// <summary>
    /// The collection's tab panel shows an opened case on the dead-drop tab's own case canvas and its controller; the window
    /// closes that canvas when it hides.
    /// </summary>
    private static void DeadDropCase(CollectionWindowPresenter window)
    {
        var canvas = window.GetComponentInChildren<CollectionDeadDropTabPresenter>(true).GetComponentInChildren<DeadDropCanvasController>(true);
        var tabs = window.GetComponentInChildren<CollectionTabPanelPresenter>(true);
        Set(tabs, "_deadDropCanvas", canvas.gameObject);
        Set(tabs, "_caseController", canvas.CaseController);
        Set(window, "_deadDropCanvas", canvas);
    }

    /// <summary>The strain picker's six seed slots (its least), each in an element of its scroll.</summary>
    private static void PlantSlots(ProductSelectWindowPresenter window)
    {
        FieldInfo field(string name) => typeof(ProductSelectWindowPresenter).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        var scroll = (CustomUiScrollView)field("_customScroll").GetValue(window);
        var slots = (System.Collections.Generic.List<PlantsBtnPresenter>)field("_productBtns").GetValue(window);
        scroll.gameObject.AddComponent<RectTransform>();
        GameObject slot = Resources.Load<GameObject>("_plantSlotPrefab");
        slot.AddComponent<RectTransform>();
        Resources.Load<GameObject>("_plantsBtn").GetComponent<PlantsBtnPresenter>().transform.SetParent(slot.transform);
        scroll.SetPrefab(slot);
        for (int i = 0; i < 6; i++)
        {
            scroll.AddScrollElement(e => slots.Add(e.GetComponentInChildren<PlantsBtnPresenter>()));
        }
    }

    /// <summary>A people list's sort buttons: one per filter, comparing the EmployeeInfo member it names; Name's is on.</summary>
    private static void SortButtons(MonoBehaviour window)
    {
        Set(window, "_sortButtons", Enum.GetValues<FilterType>().Select(filter =>
        {
            var button = Placeholders.Create("Sort" + filter, window.transform).AddComponent<SortButtonPresenter>();
            Set(button, "_filterType", filter);
            Set(button, "_enabled", filter == FilterType.Name);
            Set(typeof(SortButtonPresenter).GetField("_sortInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button), "_memberName",
                filter == FilterType.Building ? "BuildingIdValue" : filter == FilterType.Charisma ? "Charism" : filter.ToString());
            return button;
        }).ToArray());
    }

    /// <summary>The tutorial's skip menu and mentor, whose buttons have the ids that the scenes let the player use.</summary>
    private static void Tutorial(Transform canvas)
    {
        var menu = Hidden("TutorialMenu", canvas).AddComponent<TutorialMenuPresenter>();
        ((UIButtonPresenter)typeof(TutorialMenuPresenter).GetField("_skipBlockButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu)).Id = "tutor_skip_block";
        var mentor = Hidden("Mentor", canvas).AddComponent<MentorPresenter>();
        ((UIButtonPresenter)typeof(MentorPresenter).GetField("_tapToContinue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mentor)).Id = "tutor_tap_to_continue";
    }

    /// <summary>
    /// The HUD's queue of quest notifications shows them with the quest reward's slide-in (its control, an abstract field),
    /// each for 5 seconds.
    /// </summary>
    private static void QuestNotification(GameObject hud)
    {
        HUDNotificationsController queue = hud.GetComponentInChildren<HUDNotificationsController>();
        Set(queue, "_control", Placeholders.Create("QuestsRewardNotification", queue.transform).AddComponent<QuestsRewardNotificationControl>());
        Set(queue, "_showSeconds", 5f);
    }

    /// <summary>The pickups' panel, whose templates are inactive, as a template in a scene is: only the pool's copies wake.</summary>
    private static void PickupPanel(Transform canvas)
    {
        GameObject panel = Hidden("PickupPanel", canvas);
        panel.AddComponent<PickupPanelPresenter>();
        foreach (PickupPresenter template in panel.GetComponentsInChildren<PickupPresenter>(true))
        {
            template.gameObject.SetActive(false);
        }
        panel.SetActive(true);
    }

    /// <summary>
    /// The singletons with serialized references are scene objects (the others are made on demand); the jars' pool
    /// gets the prefab that the buildings' views name _containerPrefab; the reward icons hold one per kind (coins, dead drop, XP).
    /// </summary>
    private static void Singletons()
    {
        var singletons = typeof(ViewPresenter).Assembly.GetTypes()
            .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
            .Where(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && typeof(Object).IsAssignableFrom(f.FieldType)))
            .Select(t => Hidden(t.Name, null).AddComponent(t)).ToList();
        Set(singletons.OfType<ContainerObjectsPool>().Single(), "_weedContainerPrefab", Resources.Load<GameObject>("_containerPrefab"));
        City.Jars();
        RewardIconHolder icons = singletons.OfType<AvatarHolderPresenter>().Single().RewardIconHolder;
        Set(icons, "_rewardIcons", new Sprite[3]);
        Set(icons, "_rewardIconPositions", new Vector2[3]);
        singletons.ForEach(s => s.gameObject.SetActive(true));
    }

    /// <summary>The value that a shop or collection sub-tab's placeholder (named after its field) stands for.</summary>
    private static string Sub(string field, string items, string outfits, string equipment)
    {
        return field == "_outfitSubtab" ? outfits : field == "_equipmentSubtab" ? equipment : items;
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
