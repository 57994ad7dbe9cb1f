using NotificationScripts;
using TycoonBuilder;

/// <summary>
/// Opens the game scene's windows in answer to the "open" notifications that presenters post.
/// </summary>
public class GameSceneUIController
{
    public void Init(GameController controller)
    {
        NotificationCenter.Instance.AddObserver(HandleHumanWasTappedNotification, "HumanWasTappedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleStaffWindowOpen, "HandleStaffWindowOpen", true);
        NotificationCenter.Instance.AddObserver(HandleMoreInfoOpenNotification, "MoreInfoOpenNotification", true);
        NotificationCenter.Instance.AddObserver(HandleCelebrityInfoShouldBeOpenedNotification, "CelebrityInfoShouldBeOpenedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleWarehouseLinkingWindowShouldBeOpenedNotification, "WarehouseLinkingWindowShouldBeOpenedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleSellhousesLinkingWindowShouldBeOpenedNotification, "SellhousesLinkingWindowShouldBeOpenedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleSeedInfoShouldBeOpenedNotification, "HandleSeedInfoShouldBeOpenedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleOpenQuestsWindow, "HandleOpenQuestsWindow", true);
        NotificationCenter.Instance.AddObserver(HandleItemInfoShouldBeOpenedNotification, "HandleItemInfoShouldBeOpenedNotification", true);
        NotificationCenter.Instance.AddObserver(HandleOpenShopInCollectionWindow, "HandleOpenShopInCollectionWindow", true);
        NotificationCenter.Instance.AddObserver(HandleSoftCurrencyNotEnoughNotification, "SoftCurrencyNotEnoughNotification", true);
    }

    public void Destroy()
    {
        NotificationCenter.Instance.RemoveObserver(HandleHumanWasTappedNotification, "HumanWasTappedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleStaffWindowOpen, "HandleStaffWindowOpen");
        NotificationCenter.Instance.RemoveObserver(HandleMoreInfoOpenNotification, "MoreInfoOpenNotification");
        NotificationCenter.Instance.RemoveObserver(HandleCelebrityInfoShouldBeOpenedNotification, "CelebrityInfoShouldBeOpenedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleWarehouseLinkingWindowShouldBeOpenedNotification, "WarehouseLinkingWindowShouldBeOpenedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleSellhousesLinkingWindowShouldBeOpenedNotification, "SellhousesLinkingWindowShouldBeOpenedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleSeedInfoShouldBeOpenedNotification, "HandleSeedInfoShouldBeOpenedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleOpenQuestsWindow, "HandleOpenQuestsWindow");
        NotificationCenter.Instance.RemoveObserver(HandleItemInfoShouldBeOpenedNotification, "HandleItemInfoShouldBeOpenedNotification");
        NotificationCenter.Instance.RemoveObserver(HandleOpenShopInCollectionWindow, "HandleOpenShopInCollectionWindow");
        NotificationCenter.Instance.RemoveObserver(HandleSoftCurrencyNotEnoughNotification, "SoftCurrencyNotEnoughNotification");
    }

    /// <summary>
    /// Crew out on recon get the recon window; everyone else gets the character card.
    /// </summary>
    private void HandleHumanWasTappedNotification(Notification notification)
    {
        HumanPresenter human = notification.Sender as HumanPresenter;
        if (!human)
        {
            return;
        }

        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        if (human.Controller.Post.Value == HumanCharacteristic.Post.Recon)
        {
            ReconWindowController reconWindow = pool.GetWindowControllerByType(WindowType.ReconWindow) as ReconWindowController;
            if (reconWindow == null)
            {
                reconWindow = new ReconWindowController(WindowsPriority.MiddlePriority);
                reconWindow.Init();
            }
            reconWindow.SelectHuman(human);
            reconWindow.InitHuman(human);
            pool.ShowWindow(reconWindow);
        }
        else
        {
            CharacterInfoWindowController infoWindow = pool.GetWindowControllerByType(WindowType.CharacterInfoWindow) as CharacterInfoWindowController;
            if (infoWindow == null)
            {
                infoWindow = new CharacterInfoWindowController(WindowsPriority.MiddlePriority);
                infoWindow.Init();
            }
            infoWindow.SelectHuman(human);
            pool.ShowWindow(infoWindow);
        }
        pool.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
    }

    /// <summary>
    /// Posted by a building's staff slot; the staff window opens in building mode for that slot.
    /// </summary>
    private void HandleStaffWindowOpen(Notification notification)
    {
        int slot = (int)notification.Data["StaffSlotKey"];
        if (slot < 0)
        {
            return;
        }

        BaseWindowController owner = ((ViewPresenter)notification.Sender).Owner;
        BuildingPresenter building = owner is BuildingInfoWindowController buildingWindow
            ? buildingWindow.buildingPresenter
            : (owner as RadioStationInfoWindowController)?.buildingPresenter;
        ShowStaffWindow(building, slot, owner);
    }

    /// <summary>
    /// The HUD's staff button: the plain crew list, with no building to assign to.
    /// </summary>
    public void OpenStaffWindow()
    {
        ShowStaffWindow(null, -1, null);
    }

    private void ShowStaffWindow(BuildingPresenter building, int slot, BaseWindowController owner)
    {
        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        StaffWindowController staffWindow = pool.GetWindowControllerByType(WindowType.StaffWindow) as StaffWindowController;
        if (staffWindow == null)
        {
            staffWindow = new StaffWindowController(WindowsPriority.MiddlePriority);
            staffWindow.Init();
        }
        else
        {
            pool.HideWindow(staffWindow);
        }
        staffWindow.SetStaffSlot(slot);
        staffWindow.SetBuildingPresenter(building);
        if (owner != null)
        {
            staffWindow.SetPriority(owner.CurrentSiblingIndex + 1);
        }
        pool.ShowWindow(staffWindow);
    }

    /// <summary>
    /// The popup is placed over the sender's "rect" and shows its "values" for its "type".
    /// </summary>
    private void HandleMoreInfoOpenNotification(Notification notification)
    {
        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        MoreInfoWindowController moreInfoWindow = pool.GetWindowControllerByType(WindowType.MoreInfoWindow) as MoreInfoWindowController;
        if (moreInfoWindow == null)
        {
            moreInfoWindow = new MoreInfoWindowController(WindowsPriority.HighPriority);
            moreInfoWindow.Init();
        }
        BaseWindowController owner = (notification.Sender as ViewPresenter)?.Owner;
        if (owner != null)
        {
            moreInfoWindow.SetPriority(owner.CurrentSiblingIndex + 1);
        }
        pool.ShowWindow(moreInfoWindow);
        moreInfoWindow.UpdateData(notification.Data);
    }

    /// <summary>
    /// Posted by the celebrity collection with the celebrity's presenter as sender.
    /// </summary>
    private void HandleCelebrityInfoShouldBeOpenedNotification(Notification notification)
    {
        HumanPresenter celebrity = notification.Sender as HumanPresenter;
        if (!celebrity)
        {
            return;
        }

        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        CardWindowController cardWindow = pool.GetWindowControllerByType(WindowType.CardWindow) as CardWindowController;
        if (cardWindow == null)
        {
            cardWindow = new CardWindowController(WindowsPriority.MiddlePriority);
            cardWindow.Init();
        }
        if (pool.GetAllActiveWindows().Count > 0)
        {
            cardWindow.SetPriority(17);
        }
        cardWindow.UpdateCelebrityInfo(celebrity);
        pool.ShowWindow(cardWindow);
    }

    /// <summary>
    /// The HUD link button and a grow house without a warehouse link open the warehouse list for
    /// the grow house shown inside; elsewhere nothing opens. The window is filled once shown: its
    /// cells are found among its active children.
    /// </summary>
    public void OpenWarehouseLinkingWindow()
    {
        IBuildingController building = Game.Controller.City.CurrentInterrior.Value;
        if (building == null || !(building.Behaviour is IGrowHouseBehaviour))
        {
            return;
        }

        WarehouseLinkingWindowController linkingWindow = GetLinkingWindow(LinkingBuildingType.Warehouses);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(linkingWindow);
        linkingWindow.UpdateData(building, LinkingBuildingType.Warehouses);
    }

    /// <summary>
    /// The HUD's building button, shown inside a building: the info window of the building shown inside.
    /// </summary>
    public void OpenBuildingInfoWindow()
    {
        IBuildingController building = Game.Controller.City.CurrentInterrior.Value;
        if (building == null)
        {
            return;
        }

        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        BuildingInfoWindowController infoWindow = pool.GetWindowControllerByType(WindowType.BuildingInfoWindow) as BuildingInfoWindowController
            ?? new BuildingInfoWindowController();
        infoWindow.Init(ViewController.Instance.CityPresenter.GetBuildingForID(building.Id));
        pool.ShowWindow(infoWindow);
    }

    public void OpenInfoWindow()
    {
        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        InfoWindowController infoWindow = pool.GetWindowControllerByType(WindowType.InfoWindow) as InfoWindowController;
        if (infoWindow == null)
        {
            infoWindow = new InfoWindowController(WindowsPriority.MiddlePriority);
            infoWindow.Init();
        }
        pool.ShowWindow(infoWindow);
    }

    private void HandleWarehouseLinkingWindowShouldBeOpenedNotification(Notification notification)
    {
        OpenWarehouseLinkingWindow();
    }

    /// <summary>
    /// Posted with the conveyor as sender; the window lists the shops it can link to.
    /// </summary>
    private void HandleSellhousesLinkingWindowShouldBeOpenedNotification(Notification notification)
    {
        IWarehouseConveyor conveyor = notification.Sender as IWarehouseConveyor;
        if (conveyor == null)
        {
            return;
        }

        WarehouseLinkingWindowController linkingWindow = GetLinkingWindow(LinkingBuildingType.Sellhouses);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(linkingWindow);
        linkingWindow.Init(conveyor, LinkingBuildingType.Sellhouses);
    }

    /// <summary>
    /// Posted by the seed shop with the strain as sender; its card opens above any open window.
    /// </summary>
    private void HandleSeedInfoShouldBeOpenedNotification(Notification notification)
    {
        PlantsModels.PlantStrain strain = notification.Sender as PlantsModels.PlantStrain;
        if (strain == null)
        {
            return;
        }

        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        SeedCardWindowController seedCardWindow = pool.GetWindowControllerByType(WindowType.SeedCardWindow) as SeedCardWindowController;
        if (seedCardWindow == null)
        {
            seedCardWindow = new SeedCardWindowController(WindowsPriority.MiddlePriority);
            seedCardWindow.Init();
        }
        if (pool.GetAllActiveWindows().Count > 0)
        {
            seedCardWindow.SetPriority(17);
        }
        seedCardWindow.UpdateSeedInfoData(strain);
        pool.ShowWindow(seedCardWindow);
    }

    /// <summary>
    /// Posted by the HUD quests button and by a quest notification; the list is re-read on each open.
    /// </summary>
    private void HandleOpenQuestsWindow(Notification notification)
    {
        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        QuestWindowController questWindow = pool.GetWindowControllerByType(WindowType.QuestWindow) as QuestWindowController;
        if (questWindow == null)
        {
            questWindow = new QuestWindowController(WindowsPriority.MiddlePriority);
            questWindow.Init();
        }
        else
        {
            questWindow.UpdateData();
        }
        pool.ShowWindow(questWindow);
    }

    /// <summary>
    /// Posted by the item shop and the collection with the item type as sender; its card opens above any open window.
    /// </summary>
    private void HandleItemInfoShouldBeOpenedNotification(Notification notification)
    {
        InventorySystem.Models.ItemType item = notification.Sender as InventorySystem.Models.ItemType;
        if (item == null)
        {
            return;
        }

        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        ItemCardWindowController itemCardWindow = pool.GetWindowControllerByType(WindowType.ItemCardWindow) as ItemCardWindowController;
        if (itemCardWindow == null)
        {
            itemCardWindow = new ItemCardWindowController(WindowsPriority.MiddlePriority);
            itemCardWindow.Init();
        }
        if (pool.GetAllActiveWindows().Count > 0)
        {
            itemCardWindow.SetPriority(17);
        }
        itemCardWindow.UpdateItemData(item);
        pool.ShowWindow(itemCardWindow);
    }

    /// <summary>
    /// The HUD's collection button; the window keeps the tab it had.
    /// </summary>
    public void OpenCollectionWindow()
    {
        OpenCollection();
    }

    /// <summary>
    /// Posted by the strain picker's shop button: the collection opens at the seed shop.
    /// </summary>
    private void HandleOpenShopInCollectionWindow(Notification notification)
    {
        OpenCollection().OpenShopTab();
    }

    /// <summary>
    /// Posted when a purchase fails for want of money (a building, an upgrade, a seed, an item).
    /// </summary>
    private void HandleSoftCurrencyNotEnoughNotification(Notification notification)
    {
        AlertWindowController alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
        alert.ShowAlert("Alert", "Not enough money!", null);
    }

    private static CollectionWindowController OpenCollection()
    {
        WindowsPool pool = MonoSingleton<WindowsPool>.Instance;
        CollectionWindowController collectionWindow = pool.GetWindowControllerByType(WindowType.CollectionWindow) as CollectionWindowController;
        if (collectionWindow == null)
        {
            collectionWindow = new CollectionWindowController(WindowsPriority.MiddlePriority);
            collectionWindow.Init();
        }
        pool.ShowWindow(collectionWindow);
        pool.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
        return collectionWindow;
    }

    private static WarehouseLinkingWindowController GetLinkingWindow(LinkingBuildingType type)
    {
        WarehouseLinkingWindowController linkingWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.WarehouseLinkingWindow) as WarehouseLinkingWindowController;
        return linkingWindow ?? new WarehouseLinkingWindowController(WindowsPriority.MiddlePriority, type);
    }
}
