using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Messaging;
using DeliverySystem;
using DependecyInjection;
using Newtonsoft.Json.Linq;
using NotificationScripts;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class DeliveryTests
{
    private static ICityController City => Game.Controller.City;
    private static ICityDeliveryController Delivery => City.DeliveryController;
    private static GrowHouseBehaviourController GrowHouse => (GrowHouseBehaviourController)City.GetBuilding("growhouse_1").Behaviour;
    private static WarehouseBehaviourController Warehouse => (WarehouseBehaviourController)City.GetBuilding("warehouse_1").Behaviour;
    private static SellHouseBehaviourController Shop => (SellHouseBehaviourController)City.GetBuilding("sellhouse_1").Behaviour;
    private static WindowsPool Windows => MonoSingleton<WindowsPool>.Instance;
    private static AlertWindowPresenter Alert => Object.FindObjectOfType<AlertWindowPresenter>();

    /// <summary>A jar filled as a harvest fills it: cells reserved, then the picked-up harvest added.</summary>
    private static WeedContainerController Fill(IWeedContainerController jar, string strain = "Kush")
    {
        var harvest = new Harvest(Game.Controller.User.Planting.GetStrain(strain), 10);
        var container = (WeedContainerController)jar;
        container.ReserveCells(harvest, 10);
        container.AddHarvest(harvest);
        return container;
    }

    private static void BuyWarehouse()
    {
        Game.Controller.User.Wallet.Add(400);
        City.GetBuilding("warehouse_1").Upgrade();
    }

    /// <summary>Game time in half-second frames: a delivery's wait costs fewer frames.</summary>
    private static void Wait(float seconds)
    {
        EngineLoop.Run((int)Math.Ceiling(seconds / 0.5f), 0.5f);
    }

    /// <summary>Grow house jars sent at once; they reach the warehouse's storage in 10 s.</summary>
    private static void SendToWarehouse(GameRun run, params string[] strains)
    {
        for (int i = 0; i < strains.Length; i++)
        {
            Fill(GrowHouse.Containers[i], strains[i]).RequestDelivery();
        }
        Wait(10.5f);
    }

    /// <summary>The storage jar that is on its way to a conveyor.</summary>
    private static WeedContainerController Moving => Warehouse.Storage.Containers.First(c => c != null && c.WeedContainer.IsDelivering).WeedContainer;

    private static void EnterGrowHouse(GameRun run)
    {
        Game.Controller.ShowInsideView(City.GetBuilding("growhouse_1"));
        run.Until(() => City.CurrentInterrior.Value != null, "inside the grow house");
    }

    /// <summary>The place of a holder's slot that a dragged jar is put on.</summary>
    private static ContainerPlace Place(IContainerHolder holder, int position)
    {
        var place = new GameObject("Place").AddComponent<ContainerPlace>();
        typeof(ContainerPlace).GetField("_queuePosition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(place, position);
        place.Init(holder);
        return place;
    }

    private static void Click(UIButtonPresenter button)
    {
        button.GetButton().onClick.Invoke();
    }

    private static List<WarehouseLinkingItemPresenter> Cells(WarehouseLinkingWindowController window)
    {
        return window.Presenter.LinkingItems.ToList();
    }

    /// <summary>Selects the cell and presses the link panel's button.</summary>
    private static void LinkButton(WarehouseLinkingWindowController window, WarehouseLinkingItemPresenter cell)
    {
        Click(Field<UIButtonPresenter>(cell, "_selectButton"));
        Click(Field<UIButtonPresenter>(Field<LinkingUsePanelPresenter>(window.Presenter, "_linkingPanel"), "_button"));
    }

    /// <summary>Saves, lets the edit change the saved game, and starts the game again on it.</summary>
    private static void Reload(GameRun run, Action<JObject> edit)
    {
        Game.SaveState();
        string file = Path.Combine(Application.persistentDataPath, "State", "gamestate.json");
        JObject state = JObject.Parse(File.ReadAllText(file));
        edit(state);
        File.WriteAllText(file, state.ToString());
        run.Restart();
    }

    [Fact]
    public void AFullJarGoesToTheDefaultShopUntilAWarehouseIsBoughtThenAlongTheDefaultLinks()
    {
        using (var run = new GameRun())
        {
            var jar = Fill(GrowHouse.Containers[0]);
            Assert.True(Delivery.IsAlternativeLinked(GrowHouse));
            Assert.Equal(WeedContainerDeliveryTypes.GrowhouseToSellhouse, jar.DeliveryType);

            jar.RequestDelivery();
            var token = jar.DeliveryToken.Value;
            jar.RequestDelivery();
            Assert.Same(token, jar.DeliveryToken.Value);
            Assert.Equal(10f, jar.Timer.RemainingTime, 1);
            Wait(10.5f);
            Assert.True(jar.IsEmpty);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));

            BuyWarehouse();
            Assert.False(Delivery.IsAlternativeLinked(GrowHouse));
            Assert.Same(Warehouse, Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));
            Assert.Same(Shop, Delivery.ConveyorToSellhouse.GetLink(Warehouse.Conveyors[0]));
            Fill(jar).RequestDelivery();
            Assert.Equal(WeedContainerDeliveryTypes.GrowhouseToWarehouse, jar.DeliveryType);
            Wait(10.5f);
            Assert.True(jar.IsEmpty);
            Assert.Equal("Kush", Moving.PlantStrainName);
        }
    }

    [Fact]
    public void ARefusedDeliveryDoesNothingWarnsThatTheShopIsFullOrOpensTheWarehouseList()
    {
        using (var run = new GameRun())
        {
            var jar = (WeedContainerController)GrowHouse.Containers[0];
            jar.RequestDelivery();
            Assert.Equal(HarvestDeliveryStates.NothingToDeliver, GrowHouse.DeliveryState.Value);
            Assert.Null(Alert);

            foreach (var shopJar in Shop.Containers)
            {
                Fill(shopJar);
            }
            Fill(jar);
            Assert.Equal(HarvestDeliveryStates.DestinationStorageIsNotReady, GrowHouse.DeliveryState.Value);
            using (var overfilled = new Posted<BuildingOverfilledMessage>())
            {
                jar.RequestDelivery();
                Assert.Contains(overfilled.All, m => m.IsOverfilled && m.Controller == Shop);
            }
            Assert.Equal("The storage in Shop is full!", Alert.Message);
            Alert.OnButton1Clicked();

            BuyWarehouse();
            Delivery.GrowhouseToWarehouse.Unlink(GrowHouse);
            Assert.Equal(HarvestDeliveryStates.NoDeliveryLink, GrowHouse.DeliveryState.Value);
            EnterGrowHouse(run);
            jar.RequestDelivery();
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            Assert.Equal("warehouse_1", Cells(window)[0].LinkUiData.LinkedToBuilding.Id);
            Assert.False(jar.IsDelivering);
        }
    }

    [Fact]
    public void AStaffMemberDeliversOneJarPerTaskTickAtTheSpeedOfTheCleverest()
    {
        using (new GameRun())
        {
            var user = Game.Controller.User;
            var building = City.GetBuilding("growhouse_1");
            user.Wallet.Add(building.UpgradePrice);
            building.Upgrade();
            foreach (string id in new[] { "employee_4", "employee_3" })
            {
                user.Employees.HireEmployee(id);
                var employee = user.Employees.GetEmployee(id);
                building.AddEmployee(employee);
                employee.Human.SetPost(HumanCharacteristic.Post.Staff);
            }
            Assert.Equal("employee_4", GrowHouse.DeliveryPerformer.Human.Id);

            var jars = GrowHouse.Containers.Take(2).Select(j => Fill(j)).ToList();
            Assert.All(jars, j => Assert.Equal(WeedContainerDeliveryTypes.Disable, j.DeliveryType));
            // As the staff member's behaviour tree runs it, with the grow house in its context.
            var task = new StaffAutoDeliveryTask();
            var context = new Core.Data.DynamicContext();
            context.Set("growhouse", GrowHouse);
            task.Init(context);
            task.Tick(0.1f);
            Assert.True(jars[0].IsDelivering);
            Assert.False(jars[1].IsDelivering);
            Assert.Equal(5f, jars[0].Timer.RemainingTime, 1);
        }
    }

    [Fact]
    public void StorageJarsGoOneAtATimeToTheConveyorAndOnToTheShopAndPauseResumeOrFinishAtOnce()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            SendToWarehouse(run, "Kush", "Kush", "Kush");
            var conveyor = Warehouse.Conveyors[0];
            var first = Moving;
            Assert.Single(Warehouse.Storage.Containers, c => c != null && c.WeedContainer.IsDelivering);
            Assert.Equal(WeedContainerDeliveryTypes.WarehouseToConveyor, first.DeliveryType);

            float left = first.Timer.RemainingTime;
            first.PauseDelivering();
            run.Seconds(2);
            Assert.Equal(left, first.Timer.RemainingTime, 1);
            first.ResumeDelivering();
            run.Seconds(1);
            Assert.Equal(left - 1, first.Timer.RemainingTime, 1);
            var info = new InfoWindowController(WindowsPriority.MiddlePriority);
            info.Init();
            Windows.ShowWindow(info);
            first.DeliverInstantly();
            Assert.DoesNotContain(Windows.GetAllActiveWindows(), w => w.Type != WindowType.DebugInfoWindow);
            Assert.Same(first, conveyor.DeliveringContainer.Value.WeedContainer);
            Assert.Equal(HarvestDeliveryStates.DeliveryInProgress, conveyor.DeliveryState.Value);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));

            var second = Moving;
            second.PauseDelivering();
            second.DeliverInstantly();
            Assert.Equal(1, conveyor.LoadCount);
            run.Seconds(1);
            Assert.Equal(5f, Moving.Timer.RemainingTime, 1);

            first.PauseDelivering();
            run.Seconds(2);
            Assert.Equal(9f, first.Timer.RemainingTime, 1);
            first.ResumeDelivering();
            first.DeliverInstantly();
            Assert.Same(second, conveyor.DeliveringContainer.Value.WeedContainer);
            Assert.Equal(20, Shop.Containers.Sum(c => c.LoadedCells));
        }
    }

    [Fact]
    public void TheLinkingWindowsLinkAndUnlinkBoughtBuildingsThatNoOtherConveyorUses()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            EnterGrowHouse(run);
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_linkButton"));
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            var cells = Cells(window);
            Assert.Equal(6, cells.Count);
            Assert.Single(cells, c => c.LinkUiData != null);
            Assert.True(cells[0].LinkUiData.IsLinked.Value);
            LinkButton(window, cells[0]);
            Assert.Equal("Warehouse", Field<UILabelPresenter>(window.Presenter, "_headerLabelValue").GetText());
            Assert.False(Delivery.GrowhouseToWarehouse.IsLinked(GrowHouse));
            LinkButton(window, cells[0]);
            Assert.Same(Warehouse, Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));

            var conveyor = Warehouse.Conveyors[0];
            Assert.False(Delivery.ConveyorToSellhouse.Link(conveyor, (ISellHouseBehaviour)City.GetBuilding("sellhouse_2").Behaviour));
            SendToWarehouse(run, "Kush");
            Wait(5);
            Assert.Equal(HarvestDeliveryStates.DeliveryInProgress, conveyor.DeliveryState.Value);
            // What a conveyor's link button posts (the warehouse's view is not in the scenes).
            NotificationCenter.Instance.PostNotification("SellhousesLinkingWindowShouldBeOpenedNotification", new Notification(conveyor));
            LinkButton(window, Cells(window)[0]);
            Assert.Equal("Current jar will be delivered to the previously assigned building. Next ones will go to the newly linked place.", Alert.Message);
            Alert.OnButton2Clicked();
            Assert.False(Delivery.ConveyorToSellhouse.IsLinked(conveyor));

            var warehouse = City.GetBuilding("warehouse_1");
            Game.Controller.User.Wallet.Add(warehouse.UpgradePrice);
            warehouse.Upgrade();
            Warehouse.GetWorkingPlacesByGroup(0).ToList();
            Assert.True(Delivery.ConveyorToSellhouse.Link(conveyor, Shop));
            NotificationCenter.Instance.PostNotification("SellhousesLinkingWindowShouldBeOpenedNotification", new Notification(Warehouse.Conveyors[1]));
            Assert.Equal(6, Cells(window).Count(c => c.LinkUiData == null));
        }
    }

    [Fact]
    public void AStorageJarWaitsForALinkedConveyorAndAConveyorJarForAShopWithRoom()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            var conveyor = Warehouse.Conveyors[0];
            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            SendToWarehouse(run, "Kush");
            var jar = Warehouse.Storage.Containers[0].WeedContainer;
            Assert.Equal(WeedContainerDeliveryTypes.DestinationStorageIsNotReady, jar.DeliveryType);
            Assert.False(jar.IsDelivering);

            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            Assert.True(jar.IsDelivering);
            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            Assert.False(jar.IsDelivering);
            Assert.Same(jar, Warehouse.Storage.Containers[0].WeedContainer);

            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            Wait(3);
            Moving.PauseDelivering();
            Reload(run, state => { });
            Assert.True(Moving.Timer.isPaused);
            Assert.Equal(2f, Moving.Timer.RemainingTime, 1);
            Moving.ResumeDelivering();
            Wait(2.5f);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));
            Assert.Null(Warehouse.Storage.Containers[0]);

            foreach (var shopJar in Shop.Containers.Where(c => c.IsEmpty))
            {
                Fill(shopJar);
            }
            SendToWarehouse(run, "Kush");
            Wait(5);
            conveyor = Warehouse.Conveyors[0];
            Assert.Equal(HarvestDeliveryStates.DestinationStorageIsNotReady, conveyor.DeliveryState.Value);
            conveyor.ConveyorContainers[0].WeedContainer.RequestDelivery();
            Assert.Equal("The storage in Shop is full!", Alert.Message);
            Alert.OnButton1Clicked();

            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            conveyor.ConveyorContainers[0].WeedContainer.RequestDelivery();
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            Assert.Equal("sellhouse_1", Cells(window)[0].LinkUiData.LinkedToBuilding.Id);
        }
    }

    [Fact]
    public void TheChosenSortingRulePicksTheNextStorageJarByMarketShare()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            Delivery.ConveyorToSellhouse.Unlink(Warehouse.Conveyors[0]);
            SendToWarehouse(run, "Diesel", "Kush", "Haze", "Kush");
            Reload(run, state => state["User"]["DemandsToE"]["Demands"] =
                JArray.Parse("[{'PlantStrainType': 'Kush', 'MarketShare': 20}, {'PlantStrainType': 'Haze', 'MarketShare': 50}]"));
            var conveyor = Warehouse.Conveyors[0];
            // As a conveyor's sorting button opens it (ConveyorPresenter; the warehouse's view is not in the scenes).
            var sorting = new ConveyorSortingWindowController(WindowsPriority.MiddlePriority, conveyor);
            sorting.InitController(conveyor, Vector3.zero);
            Windows.ShowWindow(sorting);
            var toggles = Field<InteractiveToggle[]>(Object.FindObjectOfType<ConveyorSortingWindowPresenter>(), "_interactiveToggles");
            var sorts = new List<ConveyorEvent>();
            conveyor.ConveyorEvents += (c, e) => sorts.Add(e);

            toggles[(int)ConveyorSortingType.HighDemand].Toggle.isOn = true;
            Assert.Equal(ConveyorSortingType.HighDemand, conveyor.SortingType);
            Assert.Single(sorts);
            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            Assert.Equal("Haze", Moving.PlantStrainName);

            toggles[(int)ConveyorSortingType.LowDemand].Toggle.isOn = true;
            Moving.DeliverInstantly();
            Assert.Equal("Kush", Moving.PlantStrainName);
            Assert.Same(Warehouse.Storage.Containers[1].WeedContainer, Moving);

            sorting.InitController(conveyor, Vector3.zero);
            toggles[(int)ConveyorSortingType.NoSorting].Toggle.isOn = true;
            Moving.DeliverInstantly();
            Assert.Equal("Diesel", Moving.PlantStrainName);
        }
    }

    [Fact]
    public void ADraggedJarIsReorderedMovedOrSwappedWithTheJarOnAFullHoldersPlace()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            var conveyor = Warehouse.Conveyors[0];
            var storage = Warehouse.Storage;
            var transfer = Warehouse.ContainersTransferSystem;
            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            SendToWarehouse(run, "Kush", "Haze", "Diesel", "Kush");
            var kush = storage.Containers[0];
            var haze = storage.Containers[1];

            transfer.MoveContainer(Place(conveyor, 0), kush);
            transfer.MoveContainer(Place(conveyor, 0), haze);
            Assert.Equal(new[] { haze, kush }, conveyor.ConveyorContainers);
            Assert.Equal("Diesel", storage.Containers[0].WeedContainer.PlantStrainName);
            transfer.MoveContainer(Place(conveyor, 1), kush);
            Assert.Equal(new[] { haze, kush }, conveyor.ConveyorContainers);
            transfer.MoveContainer(Place(conveyor, 1), haze);
            Assert.Equal(new[] { kush, haze }, conveyor.ConveyorContainers);

            SendToWarehouse(run, "Haze", "Haze", "Haze", "Haze");
            Assert.True(storage.IsFull);
            var third = storage.Containers[2];
            transfer.MoveContainer(Place(storage, 2), kush);
            Assert.Same(kush, storage.Containers[2]);
            Assert.Equal(new[] { third, haze }, conveyor.ConveyorContainers);
            Assert.False(transfer.TryMoveContainer(conveyor, storage, haze));
        }
    }

    [Fact]
    public void AJarIsDeletedWithItsContentsOnceConfirmedButNotWhileDelivering()
    {
        using (var run = new GameRun())
        {
            var shopJar = (WeedContainerController)Shop.Containers[0];
            // The bin calls Remove on the jar's view dropped on it.
            var view = Object.FindObjectsOfType(typeof(WeedContainerPresenter)).Cast<WeedContainerPresenter>().First(p => p.Controller == shopJar);
            Fill(GrowHouse.Containers[0]).RequestDelivery();
            Assert.True(shopJar.IsDelivering);
            view.Remove();
            Assert.Null(Alert);

            Wait(10.5f);
            view.Remove();
            Assert.Equal("Delete the Jar and its contents?", Alert.Message);
            Alert.OnButton1Clicked();
            Assert.Equal(10, shopJar.LoadedCells);
            view.Remove();
            Alert.OnButton2Clicked();
            Assert.True(shopJar.IsEmpty);
            Assert.Null(shopJar.PlantStrain.Value);
        }
    }

    [Fact]
    public void ATappedJarShowsItsProductUntilItsGoodsRunOut()
    {
        using (new GameRun())
        {
            var jar = Fill(GrowHouse.Containers[0]);
            // What a tap on the jar's view posts.
            NotificationCenter.Instance.PostNotification("BoxWasTappedNotification", new Notification(jar));
            var window = Object.FindObjectOfType<ProductSellingWindowPresenter>();
            Assert.True(jar.IsSelected.Value);
            Assert.Equal("Kush", Field<UILabelPresenter>(window, "_nameLabel").GetText());
            Assert.Equal("100%", Field<UILabelPresenter>(window, "_demandLabel").GetText());
            Assert.Equal("1m 0s", Field<UILabelPresenter>(window, "_speedLabel").GetText());
            Assert.Equal("10", Field<UILabelPresenter>(window, "_stockLabel").GetText());

            jar.RequestRemoving();
            Assert.False(window.gameObject.activeSelf);
            Assert.False(jar.IsSelected.Value);
        }
    }

    [Fact]
    public void SavedLinksToMissingBuildingsAreDroppedAndALinkToAnUnboughtWarehouseStillCounts()
    {
        using (var run = new GameRun())
        {
            Reload(run, state => state["City"]["Delivery"]["GrowHouseToWarehousesLinks"] = JObject.Parse("{'growhouse_1': 'warehouse_9'}"));
            Assert.Null(Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));
            Assert.Empty(((CityDeliveryController)Delivery).GetState().GrowHouseToWarehousesLinks);
            Assert.True(Delivery.IsAlternativeLinked(GrowHouse));

            Reload(run, state => state["City"]["Delivery"]["GrowHouseToWarehousesLinks"] = JObject.Parse("{'growhouse_1': 'warehouse_1'}"));
            Assert.False(City.GetBuilding("warehouse_1").IsBought.Value);
            Assert.Same(Warehouse, Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));
            Assert.False(Delivery.IsAlternativeLinked(GrowHouse));
            Assert.Equal(WeedContainerDeliveryTypes.GrowhouseToWarehouse, ((WeedContainerController)GrowHouse.Containers[0]).DeliveryType);
        }
    }
}
