/*
 * Drives full jars from the grow house to the warehouse, its conveyors and the shop through the
 * inputs a player uses. These are touches on screen points computed from the jars' views, clicks
 * invoked on UI buttons read by reflection, and saved-game edits followed by a restart. Each test
 * starts from a GameRun, fills jars directly with Fill, and moves time forward with Wait or the
 * run's frames. It then checks timers, loaded cells, delivery states and links. The static helpers
 * look up the live game on every access, so they follow the new game after Reload or Restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DeliverySystem;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class DeliveryTests
{
    /// <summary>
    /// These properties are not cached: each read goes through Game.Controller, so after a restart
    /// they return the new game's buildings.
    /// </summary>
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
        // A harvest of 10 is reserved into 10 cells before it is added, so a filled jar reports 10
        // loaded cells. That is the figure the shop totals below are checked against.
        var harvest = new Harvest(Game.Controller.User.Planting.GetStrain(strain), 10);
        var container = (WeedContainerController)jar;
        container.ReserveCells(harvest, 10);
        container.AddHarvest(harvest);
        return container;
    }

    private static void BuyWarehouse()
    {
        // The 400 pays for the upgrade; the upgrade is what makes warehouse_1 bought here.
        Game.Controller.User.Wallet.Add(400);
        City.GetBuilding("warehouse_1").Upgrade();
    }

    /// <summary>Game time in half-second frames: a delivery's wait costs fewer frames.</summary>
    private static void Wait(float seconds)
    {
        // The frame count is rounded up: 10.5 s runs 21 frames of 0.5 s and 2.5 s runs 5. This
        // needs fewer frames than the run's own 0.1 s length would.
        EngineLoop.Run((int)Math.Ceiling(seconds / 0.5f), 0.5f);
    }

    /// <summary>Grow house jars sent at once; they reach the warehouse's storage in 10 s.</summary>
    private static void SendToWarehouse(GameRun run, params string[] strains)
    {
        // Jar i of the grow house gets strains[i], so no more strains can be passed than the grow
        // house has jars. All requests are made before the single wait, so the jars travel
        // together.
        for (int i = 0; i < strains.Length; i++)
        {
            Fill(GrowHouse.Containers[i], strains[i]).RequestDelivery();
        }
        // 10.5 s is one extra half-second frame past the 10 s trip to storage.
        Wait(10.5f);
    }

    /// <summary>The storage jar that is on its way to a conveyor.</summary>
    private static WeedContainerController Moving => Warehouse.Storage.Containers.First(c => c != null && c.WeedContainer.IsDelivering).WeedContainer;

    /// <summary>
    /// The result depends on the main camera's current pose, so callers compute it just before
    /// touching.
    /// </summary>
    private static Vector2 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    /// <summary>A double tap on the building's box takes the camera inside; a full jar's overlay shows 0.5 s later.</summary>
    private static void Enter(GameRun run, string id)
    {
        // Waiting for the map and for the camera's look-change animation to end keeps the building
        // from moving under the taps.
        run.Until(() => City.Look.Value == LocationStates.Map && !Camera.main.GetComponent<CameraBehaviour>().IsLookChangingAnimation, "the map");
        Vector2 at = OnScreen(ViewController.Instance.CityPresenter.GetBuildingForID(id).transform.position + new Vector3(0, 2, 3));
        // Touch(at, at) presses in one frame and lifts in the next at the same point; two in a row
        // form the double tap.
        run.Touch(at, at);
        run.Touch(at, at);
        run.Until(() => City.CurrentInterrior.Value == City.GetBuilding(id), "inside " + id);
        // One second is well past the 0.5 s a full jar's overlay needs, so Overlay can be read
        // right after Enter.
        run.Seconds(1);
    }

    /// <summary>
    /// Single throws unless exactly one presenter shows this jar, so a jar with no view, or two,
    /// fails the test here.
    /// </summary>
    private static WeedContainerPresenter ViewOf(IWeedContainerController jar) =>
        Object.FindObjectsOfType(typeof(WeedContainerPresenter)).Cast<WeedContainerPresenter>().Single(p => p.Controller == jar);

    /// <summary>A single tap on the jar's view reaches the game 0.2 s of real time after the finger lifts.</summary>
    private static void Tap(GameRun run, IWeedContainerController jar)
    {
        // The tap point is half a unit above the view's position.
        Vector2 at = OnScreen(ViewOf(jar).transform.position + new Vector3(0, 0.5f, 0));
        run.Touch(at, at);
        // The sleep is real time, not game time. The tap only reaches the game 0.2 s after
        // release, so 250 ms followed by one frame delivers it.
        Thread.Sleep(250);
        run.Frames(1);
    }

    /// <summary>The buttons over the jar's view.</summary>
    private static WeedConteinerDeliveryButtonHelper Overlay(IWeedContainerController jar) =>
        Field<WeedConteinerDeliveryButtonHelper>(ViewOf(jar).GetComponent<WeedContainerDeliveryBehaviour>(), "_deliveryButtonHelper");

    /// <summary>
    /// Invoking onClick runs the listeners without a touch, so the button's place on screen does
    /// not matter.
    /// </summary>
    private static void Click(UnityEngine.UI.Button button) => button.onClick.Invoke();

    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    private static List<WarehouseLinkingItemPresenter> Cells(WarehouseLinkingWindowController window)
    {
        return window.Presenter.LinkingItems.ToList();
    }

    /// <summary>Selects the cell and presses the link panel's button.</summary>
    private static void LinkButton(WarehouseLinkingWindowController window, WarehouseLinkingItemPresenter cell)
    {
        // The cell is selected first and then the panel's button acts on it. In the tests, it
        // unlinks a linked building and links an unlinked one.
        Click(Field<UIButtonPresenter>(cell, "_selectButton"));
        Click(Field<UIButtonPresenter>(Field<LinkingUsePanelPresenter>(window.Presenter, "_linkingPanel"), "_button"));
    }

    /// <summary>A long press on the jar (1 s of real time), a move in frames to the ground point, a stay there and the release.</summary>
    private static void Drag(GameRun run, IWeedContainerController jar, Vector3 to)
    {
        Vector2 at = OnScreen(ViewOf(jar).transform.position + new Vector3(0, 0.5f, 0));
        // The finger goes down and stays for 1.1 s of real time, past the 1 s long press, before
        // it moves.
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        run.Frames(1);
        Thread.Sleep(1100);
        // Eleven frames: i = 0 is Stationary at the start; i = 1 to 5 move a fifth of the way each
        // (t = 0.2 to 1.0); i = 6 to 9 stay on the target as Moved; i = 10 is Ended there.
        for (int i = 0; i <= 10; i++)
        {
            var phase = i == 0 ? TouchPhase.Stationary : i == 10 ? TouchPhase.Ended : TouchPhase.Moved;
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = Vector2.Lerp(at, OnScreen(to), Math.Min(i, 5) / 5f) });
            run.Frames(1);
        }
    }

    /// <summary>Saves, lets the edit change the saved game, and starts the game again on it.</summary>
    private static void Reload(GameRun run, Action<JObject> edit)
    {
        // Saving first makes the file hold the current game. The edit changes the parsed JSON,
        // which is written back before Restart boots a new game on the same data folder.
        Game.SaveState();
        string file = Path.Combine(Application.persistentDataPath, "State", "gamestate.json");
        JObject state = JObject.Parse(File.ReadAllText(file));
        edit(state);
        File.WriteAllText(file, state.ToString());
        run.Restart();
    }

    /// <summary>
    /// Before the warehouse is bought, the grow house button reads To Shop and sends the jar to the
    /// shop in 10 s. After the purchase it sends jars to storage. There, Deliver Now, pause,
    /// instant delivery and resume decide which jar holds the conveyor.
    /// </summary>
    [Fact]
    public void AFullJarsButtonSendsItToTheShopOrAWarehouseWhereATappedJarsDeliverNowPutsItOnAConveyorAndAJarQueuedOnAPausedConveyorResumesIt()
    {
        using (var run = new GameRun())
        {
            var jar = Fill(GrowHouse.Containers[0]);
            Enter(run, "growhouse_1");
            // Containers[1] is still empty, and an empty jar has no overlay buttons.
            Assert.Null(Overlay(GrowHouse.Containers[1]));
            Assert.True(Overlay(jar).DeliveryButtonObject.activeSelf);
            Assert.Equal("To Shop", Overlay(jar).TextDeliveryButton.GetText());
            // The field is DeliveryToWarehouse even while its text reads To Shop; with no
            // warehouse bought, the jar goes to the shop.
            Click(Overlay(jar).DeliveryToWarehouse);
            Assert.Equal(10f, jar.Timer.RemainingTime, 1);
            Wait(10.5f);
            Assert.True(jar.IsEmpty);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));

            BuyWarehouse();
            // The emptied jar is filled again and a second jar gets Haze. The one second of frames
            // lets both overlays show the new text.
            Fill(jar);
            var haze = Fill(GrowHouse.Containers[1], "Haze");
            run.Seconds(1);
            Assert.Equal("To Warehouse", Overlay(jar).TextDeliveryButton.GetText());
            Click(Overlay(jar).DeliveryToWarehouse);
            Click(Overlay(haze).DeliveryToWarehouse);
            Wait(10.5f);
            // Both jars are in storage; Moving finds the first storage jar already delivering,
            // which here is Kush, on its way to the conveyor.
            Assert.Equal("Kush", Moving.PlantStrainName);

            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            Enter(run, "warehouse_1");
            // haze is read again from storage cell 1, where the delivery left it.
            haze = Warehouse.Storage.Containers[1].WeedContainer;
            Tap(run, haze);
            Assert.True(Overlay(haze).DeliveryNowButton.activeInHierarchy);
            Click(Overlay(haze).ButtonDeliveryNow);
            // Deliver Now gives Haze the conveyor even though Kush was already moving toward it.
            Assert.Same(haze, Warehouse.Conveyors[0].DeliveringContainer.Value.WeedContainer);

            // Kush is kept before the steps below. Haze is paused on the conveyor, Kush is
            // finished instantly, and then Haze is finished. This leaves Kush facing a paused
            // conveyor whose resume button should put it on.
            var kush = Moving;
            Tap(run, haze);
            Click(Overlay(haze).PauseDeliveryProgress);
            Tap(run, kush);
            Click(Overlay(kush).InstantlyDeliveringButton);
            Tap(run, haze);
            Click(Overlay(haze).InstantlyDeliveringButton);
            Tap(run, kush);
            Assert.True(Overlay(kush).DeliveryPausedConveyor.activeInHierarchy);
            Click(Overlay(kush).ResumeDeliveryConveyor);
            Assert.Same(kush, Warehouse.Conveyors[0].DeliveringContainer.Value.WeedContainer);
        }
    }

    [Fact]
    public void AStaffMemberPostedInTheGrowHouseDeliversItsFullJarsOneATickAtHisSpeed()
    {
        using (var run = new GameRun())
        {
            var building = City.GetBuilding("growhouse_1");
            Game.Controller.User.Wallet.Add(building.UpgradePrice);
            building.Upgrade();
            Game.Controller.User.Employees.HireEmployee("employee_4");
            var employee = Game.Controller.User.Employees.GetEmployee("employee_4");
            // What the building's staff slot does; he walks to his point and starts work there.
            building.AddEmployee(employee, 0);
            // The budget is up to 900 frames, 90 s at 0.1 s each, for the staff member to walk to
            // his point.
            run.Until(() => GrowHouse.DeliveryPerformer == employee, "the staff member at work", 900);
            var jars = GrowHouse.Containers.Take(2).Select(j => Fill(j)).ToList();
            // Jars in a staffed grow house have no delivery type of their own.
            Assert.All(jars, j => Assert.Equal(WeedContainerDeliveryTypes.Disable, j.DeliveryType));
            run.Frames(1);
            // One tick starts only the first jar; the second waits for a later tick.
            Assert.True(jars[0].IsDelivering);
            Assert.False(jars[1].IsDelivering);
            // The timer shows 5 s rather than the 10 s a button delivery takes.
            Assert.Equal(5f, jars[0].Timer.RemainingTime, 1);
            // Jar 0 starts on the first tick and jar 1 on a later one. At 5 s each, 12 half-second
            // frames finish both, for 10 cells apiece in the shop.
            Wait(6);
            Assert.Equal(20, Shop.Containers.Sum(c => c.LoadedCells));
        }
    }

    /// <summary>
    /// The pause, resume and instant buttons are checked on each leg: grow house to storage, also
    /// across a restart, then storage to conveyor, then conveyor to shop.
    /// </summary>
    [Fact]
    public void AJarsOverlayPausesResumesOrFinishesItsDeliveryInTheGrowHouseAlsoAfterARestartAndTheWarehouseAndOnTheConveyor()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            var jar = Fill(GrowHouse.Containers[0]);
            Enter(run, "growhouse_1");
            Click(Overlay(jar).DeliveryToWarehouse);
            // The jar is selected by a tap before its overlay's pause is used.
            Tap(run, jar);
            Assert.True(jar.IsSelected.Value);
            Click(Overlay(jar).PauseDeliveryProgress);
            float left = jar.Timer.RemainingTime;
            run.Seconds(2);
            // Paused, the timer holds to one decimal place over two seconds.
            Assert.Equal(left, jar.Timer.RemainingTime, 1);
            // Quit saves the game, so the paused timer is in the save that Restart loads.
            EngineLoop.Quit();
            run.Restart();
            // The old reference belongs to the game from before the restart, so the jar is read
            // again.
            jar = (WeedContainerController)GrowHouse.Containers[0];
            Enter(run, "growhouse_1");
            Tap(run, jar);
            Assert.True(Overlay(jar).ResumeDeliveryProgress.gameObject.activeSelf);
            Click(Overlay(jar).ResumeDeliveryProgress);
            run.Seconds(1);
            // One second after resuming, the time left drops by 1, which shows the saved remaining
            // time was restored and runs again.
            Assert.Equal(left - 1, jar.Timer.RemainingTime, 1);
            // Instant delivery empties the grow house jar at once into the warehouse.
            Click(Overlay(jar).InstantlyDeliveringButton);
            Assert.True(jar.IsEmpty);

            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            Enter(run, "warehouse_1");
            // Moving is now that jar on its way from storage to the conveyor.
            var moving = Moving;
            Tap(run, moving);
            Assert.True(Overlay(moving).PauseDeliveryProgress.gameObject.activeInHierarchy);
            Click(Overlay(moving).PauseDeliveryProgress);
            left = moving.Timer.RemainingTime;
            run.Seconds(2);
            Assert.Equal(left, moving.Timer.RemainingTime, 1);
            Click(Overlay(moving).ResumeDeliveryProgress);
            Click(Overlay(moving).InstantlyDeliveringButton);
            // After resume and instant delivery, the storage jar is the one on conveyor 0.
            Assert.Same(moving, Warehouse.Conveyors[0].DeliveringContainer.Value.WeedContainer);
            // The same pause, hold, resume and instant steps are repeated on the conveyor leg,
            // which ends with 10 cells in the shop.
            Tap(run, moving);
            Assert.True(Overlay(moving).PauseDeliveryProgress.gameObject.activeInHierarchy);
            Assert.True(Overlay(moving).InstantlyDeliveringButton.gameObject.activeInHierarchy);
            Click(Overlay(moving).PauseDeliveryProgress);
            left = moving.Timer.RemainingTime;
            run.Seconds(2);
            Assert.Equal(left, moving.Timer.RemainingTime, 1);
            Assert.True(Overlay(moving).ResumeDeliveryProgress.gameObject.activeInHierarchy);
            Click(Overlay(moving).ResumeDeliveryProgress);
            run.Seconds(1);
            Assert.Equal(left - 1, moving.Timer.RemainingTime, 1);
            Click(Overlay(moving).InstantlyDeliveringButton);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));
        }
    }

    /// <summary>
    /// The info button opens the product window for the jar's strain without selecting the jar;
    /// only a tap selects it.
    /// </summary>
    [Fact]
    public void AJarsInfoButtonOpensItsProductAndATapSelectsIt()
    {
        using (var run = new GameRun())
        {
            var jar = Fill(GrowHouse.Containers[0]);
            Enter(run, "growhouse_1");
            Click(Overlay(jar).JarInfoButton);
            Assert.True(Windows.ContainsActiveWidnow(WindowType.ProductSellingWindow));
            var window = Object.FindObjectOfType<ProductSellingWindowPresenter>();
            Assert.Equal("Kush", Field<UILabelPresenter>(window, "_nameLabel").GetText());
            Assert.Equal("100%", Field<UILabelPresenter>(window, "_demandLabel").GetText());
            // Stock 10 matches the 10 cells Fill put in.
            Assert.Equal("10", Field<UILabelPresenter>(window, "_stockLabel").GetText());
            Assert.False(jar.IsSelected.Value);
            Tap(run, jar);
            Assert.True(jar.IsSelected.Value);
        }
    }

    [Fact]
    public void TheBinDeletesTheSelectedJarAndItsContentsOnceConfirmed()
    {
        using (var run = new GameRun())
        {
            var jar = Fill(GrowHouse.Containers[0]);
            Enter(run, "growhouse_1");
            Tap(run, jar);
            var bin = Field<UIButtonPresenter>(Object.FindObjectOfType<BinPresenter>(), "_buttonPresenter");
            Click(bin);
            Assert.Equal("Delete the Jar and its contents?", Alert.Message);
            // Button 1 keeps the jar and its 10 cells.
            Alert.OnButton1Clicked();
            Assert.Equal(10, jar.LoadedCells);
            Click(bin);
            // Button 2 goes through with the delete, emptying the jar and clearing its strain.
            Alert.OnButton2Clicked();
            Assert.True(jar.IsEmpty);
            Assert.Null(jar.PlantStrain.Value);
        }
    }

    [Fact]
    public void TheLinkButtonsOfTheGrowHouseAndOfAConveyorListTheBoughtBuildingsToLinkAndUnlink()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            Enter(run, "growhouse_1");
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_linkButton"));
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            // Six cells are listed, and only one carries link data: the bought warehouse.
            Assert.Equal(6, Cells(window).Count);
            Assert.Single(Cells(window), c => c.LinkUiData != null);
            // BuyWarehouse leaves the grow house linked to the warehouse, so the first press
            // unlinks and the second links again.
            LinkButton(window, Cells(window)[0]);
            Assert.False(Delivery.GrowhouseToWarehouse.IsLinked(GrowHouse));
            LinkButton(window, Cells(window)[0]);
            Assert.Same(Warehouse, Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));

            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            Enter(run, "warehouse_1");
            var conveyor = Warehouse.Conveyors[0];
            // The conveyor's link button is a plain Unity Button on its presenter, not a
            // UIButtonPresenter.
            Click(Field<UnityEngine.UI.Button>(conveyor.GetPresenter(), "_linkButton"));
            window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            // For the conveyor, the listed building is the shop, in the first cell.
            Assert.Equal("sellhouse_1", Cells(window)[0].LinkUiData.LinkedToBuilding.Id);
            LinkButton(window, Cells(window)[0]);
            Assert.False(Delivery.ConveyorToSellhouse.IsLinked(conveyor));
            LinkButton(window, Cells(window)[0]);
            Assert.Same(Shop, Delivery.ConveyorToSellhouse.GetLink(conveyor));
        }
    }

    [Fact]
    public void TheConveyorsSortingButtonOffersTheRulesAndTheChosenOnePicksTheNextStorageJarByMarketShare()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            // With the conveyor unlinked, all three jars wait in storage, so the chosen rule
            // decides which one moves first.
            Delivery.ConveyorToSellhouse.Unlink(Warehouse.Conveyors[0]);
            SendToWarehouse(run, "Diesel", "Kush", "Haze");
            // The saved demands become Kush at 20 and Haze at 50 market share, with no entry for
            // Diesel.
            Reload(run, state => state["User"]["DemandsToE"]["Demands"] =
                JArray.Parse("[{'PlantStrainType': 'Kush', 'MarketShare': 20}, {'PlantStrainType': 'Haze', 'MarketShare': 50}]"));
            var conveyor = Warehouse.Conveyors[0];
            Enter(run, "warehouse_1");
            Click(Field<UnityEngine.UI.Button>(conveyor.GetPresenter(), "_sortingButton"));
            Assert.True(Windows.ContainsActiveWidnow(WindowType.ConveyorSortingWindow));
            var toggles = Field<InteractiveToggle[]>(Object.FindObjectOfType<ConveyorSortingWindowPresenter>(), "_interactiveToggles");
            // The toggle for each rule sits at the index of its enum value. Setting isOn is enough
            // to change the conveyor's SortingType.
            toggles[(int)ConveyorSortingType.HighDemand].Toggle.isOn = true;
            Assert.Equal(ConveyorSortingType.HighDemand, conveyor.SortingType);
            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            // Relinking lets the conveyor pull a jar. Under HighDemand, Haze, with the larger
            // share of 50, goes first.
            Assert.Equal("Haze", Moving.PlantStrainName);
        }
    }

    [Fact]
    public void AStorageJarDraggedOntoAConveyorPlaceMovesOntoTheConveyor()
    {
        using (var run = new GameRun())
        {
            BuyWarehouse();
            var conveyor = Warehouse.Conveyors[0];
            // Unlinked, the conveyor pulls no jar by itself, so only the drag can put Haze on it.
            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            SendToWarehouse(run, "Kush", "Haze");
            Enter(run, "warehouse_1");
            var haze = Warehouse.Storage.Containers[1];
            Transform place = conveyor.GetPresenter().Places[0].transform;
            Drag(run, haze.WeedContainer, place.position);
            Assert.Equal(new[] { haze }, conveyor.ConveyorContainers);
            // The jar's view is moved under the place it was dropped on.
            Assert.Same(place, ViewOf(haze.WeedContainer).transform.parent);
        }
    }

    [Fact]
    public void ARefusedDeliveryDoesNothingWarnsThatTheShopIsFullOrOpensTheWarehouseList()
    {
        using (var run = new GameRun())
        {
            var jar = (WeedContainerController)GrowHouse.Containers[0];
            // The jar is still empty: the state becomes NothingToDeliver and no alert opens.
            jar.RequestDelivery();
            Assert.Equal(HarvestDeliveryStates.NothingToDeliver, GrowHouse.DeliveryState.Value);
            Assert.Null(Alert);

            // With every shop jar full, a full grow house jar finds no room, and the state turns
            // to DestinationStorageIsNotReady.
            foreach (var shopJar in Shop.Containers)
            {
                Fill(shopJar);
            }
            Fill(jar);
            Assert.Equal(HarvestDeliveryStates.DestinationStorageIsNotReady, GrowHouse.DeliveryState.Value);
            // Posted records only while the using block is open, so the check covers the messages
            // posted around this request.
            using (var overfilled = new Posted<BuildingOverfilledMessage>())
            {
                jar.RequestDelivery();
                Assert.Contains(overfilled.All, m => m.IsOverfilled && m.Controller == Shop);
            }
            Assert.Equal("The storage in Shop is full!", Alert.Message);
            Alert.OnButton1Clicked();

            BuyWarehouse();
            // Unlinking the grow house from the bought warehouse sets NoDeliveryLink.
            Delivery.GrowhouseToWarehouse.Unlink(GrowHouse);
            Assert.Equal(HarvestDeliveryStates.NoDeliveryLink, GrowHouse.DeliveryState.Value);
            Enter(run, "growhouse_1");
            // Now a request opens the linking window, listing warehouse_1 first, instead of
            // starting a delivery.
            jar.RequestDelivery();
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            Assert.Equal("warehouse_1", Cells(window)[0].LinkUiData.LinkedToBuilding.Id);
            Assert.False(jar.IsDelivering);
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
            // With its conveyor unlinked, the storage jar waits as DestinationStorageIsNotReady.
            Assert.Equal(WeedContainerDeliveryTypes.DestinationStorageIsNotReady, jar.DeliveryType);
            Assert.False(jar.IsDelivering);

            // Linking starts the storage jar at once, and unlinking stops it, leaving it in
            // storage cell 0.
            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            Assert.True(jar.IsDelivering);
            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            Assert.False(jar.IsDelivering);
            Assert.Same(jar, Warehouse.Storage.Containers[0].WeedContainer);

            Delivery.ConveyorToSellhouse.Link(conveyor, Shop);
            // After 3 s the jar is paused with 2 s left, so the trip to the conveyor takes 5 s.
            // The empty edit makes Reload a plain save and restart, and the pause and time survive
            // it.
            Wait(3);
            Moving.PauseDelivering();
            Reload(run, state => { });
            Assert.True(Moving.Timer.isPaused);
            Assert.Equal(2f, Moving.Timer.RemainingTime, 1);
            Moving.ResumeDelivering();
            // 2.5 s covers the last 2 s, after which the shop holds 10 cells and storage cell 0 is
            // empty.
            Wait(2.5f);
            Assert.Equal(10, Shop.Containers.Sum(c => c.LoadedCells));
            Assert.Null(Warehouse.Storage.Containers[0]);

            // The shop's remaining empty jars are filled. The next Kush jar then reaches the
            // conveyor (10.5 s plus 5 s) and waits there with nowhere to go.
            foreach (var shopJar in Shop.Containers.Where(c => c.IsEmpty))
            {
                Fill(shopJar);
            }
            SendToWarehouse(run, "Kush");
            Wait(5);
            // conveyor is read again because Reload restarted the game.
            conveyor = Warehouse.Conveyors[0];
            Assert.Equal(HarvestDeliveryStates.DestinationStorageIsNotReady, conveyor.DeliveryState.Value);
            conveyor.ConveyorContainers[0].WeedContainer.RequestDelivery();
            Assert.Equal("The storage in Shop is full!", Alert.Message);
            Alert.OnButton1Clicked();

            Delivery.ConveyorToSellhouse.Unlink(conveyor);
            // An unlinked conveyor's request opens the linking window with sellhouse_1 first.
            conveyor.ConveyorContainers[0].WeedContainer.RequestDelivery();
            var window = (WarehouseLinkingWindowController)Windows.CurrentWindow.Value;
            Assert.Equal("sellhouse_1", Cells(window)[0].LinkUiData.LinkedToBuilding.Id);
        }
    }

    [Fact]
    public void SavedLinksToMissingBuildingsAreDroppedAndALinkToAnUnboughtWarehouseStillCounts()
    {
        using (var run = new GameRun())
        {
            // warehouse_9 is no building of the city. On load the link is dropped from the
            // controller and from its saved state, and IsAlternativeLinked reports true.
            Reload(run, state => state["City"]["Delivery"]["GrowHouseToWarehousesLinks"] = JObject.Parse("{'growhouse_1': 'warehouse_9'}"));
            Assert.Null(Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));
            Assert.Empty(((CityDeliveryController)Delivery).GetState().GrowHouseToWarehousesLinks);
            Assert.True(Delivery.IsAlternativeLinked(GrowHouse));

            // The saved link to warehouse_1 is kept even though it is not bought. Grow house jars
            // then take the GrowhouseToWarehouse type.
            Reload(run, state => state["City"]["Delivery"]["GrowHouseToWarehousesLinks"] = JObject.Parse("{'growhouse_1': 'warehouse_1'}"));
            Assert.False(City.GetBuilding("warehouse_1").IsBought.Value);
            Assert.Same(Warehouse, Delivery.GrowhouseToWarehouse.GetLink(GrowHouse));
            Assert.False(Delivery.IsAlternativeLinked(GrowHouse));
            Assert.Equal(WeedContainerDeliveryTypes.GrowhouseToWarehouse, ((WeedContainerController)GrowHouse.Containers[0]).DeliveryType);
        }
    }
}
