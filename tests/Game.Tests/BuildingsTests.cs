/*
 * Drives whole game runs through simulated touches and frames and checks what a player sees and
 * owns: selection and info windows, entering and leaving buildings, camera pan, zoom and focus,
 * buying, upgrading, items in building slots, alerts, tap classification, interaction locks and
 * dragging staff. Each test creates its own GameRun in a using block. It feeds input through
 * run.Touch, Input.SetTouches or the Tap and Pinch helpers, advances the game with run.Frames,
 * run.Seconds or run.Until, and then reads state from Game.Controller. Buildings are found by id
 * through the city presenter, and screen points come from Camera.main, so they follow the camera
 * as it moves. Private widgets are reached by name through Field, and buttons are pressed by
 * invoking their onClick listeners. Several steps sleep on the real clock, because the tap and
 * long-press timings the tests rely on are measured in real time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Extensions;
using GameConstants;
using InputSystem;
using NotificationScripts;
using UnityEngine;
using Xunit;
using static Fields;

public class BuildingsTests
{
    /// <summary>
    /// Looks the presenter up by building id on every call; Building returns its controller, which
    /// the tests compare by reference, with Assert.Same, against SelectedItem and CurrentInterrior.
    /// </summary>
    private static BuildingPresenter View(string id) => ViewController.Instance.CityPresenter.GetBuildingForID(id);

    private static IBuildingController Building(string id) => View(id).Controller;

    /// <summary>
    /// Converts through the main camera as it stands at the moment of the call, so a point taken
    /// before a camera move can miss its target afterwards.
    /// </summary>
    private static Vector2 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    /// <summary>The middle of the building's box, which stands behind its door.</summary>
    private static Vector2 On(string id) => OnScreen(View(id).transform.position + new Vector3(0, 2, 3));

    /// <summary>
    /// True while the window pool holds an active window of this type.
    /// </summary>
    private static bool Shown(WindowType type) => WindowsPool.Instance.ContainsActiveWidnow(type);

    private static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Calls the button's onClick listeners directly, so no pointer event or raycast is involved
    /// and whatever covers the button on screen does not matter.
    /// </summary>
    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    /// <summary>A single tap reaches the game 0.2 s of real time after the finger lifts.</summary>
    private static void Tap(GameRun run, Vector2 at)
    {
        // A touch that begins and ends at one point. The 250 ms sleep outlasts the 0.2 s delay
        // with a margin, and the one frame after it is where the pending tap is handed to the
        // game; without the sleep the tap would not yet have arrived when the caller asserts.
        run.Touch(at, at);
        Thread.Sleep(250);
        run.Frames(1);
    }

    /// <summary>Two fingers at a distance that changes frame by frame, then lifted.</summary>
    private static void Pinch(GameRun run, params float[] distances)
    {
        var center = new Vector2(960, 540);
        // Runs distances.Length + 1 frames: Began at the first distance, Moved at each following
        // one, and Ended reusing the last. For 400, 500, 600 that is Began 400, Moved 500, Moved
        // 600, Ended 600, with finger 0 left and finger 1 right of (960, 540) by half the distance
        // each.
        for (int i = 0; i <= distances.Length; i++)
        {
            var phase = i == 0 ? TouchPhase.Began : i == distances.Length ? TouchPhase.Ended : TouchPhase.Moved;
            float half = distances[Math.Min(i, distances.Length - 1)] / 2;
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = center - new Vector2(half, 0) },
                new Touch { fingerId = 1, phase = phase, position = center + new Vector2(half, 0) });
            run.Frames(1);
        }
    }

    [Fact]
    public void ATapSelectsABuildingAndOpensItsWindowASecondTapEntersItAndBackLeavesIt()
    {
        using (var run = new GameRun())
        {
            // The jail opens its own info window type; tapping another building then replaces both
            // the selection and the window.
            Tap(run, On("jail_1"));
            Assert.Same(Building("jail_1"), Game.Controller.SelectedItem.Value);
            Assert.True(Shown(WindowType.JailHospitalInfoWindow));
            run.Seconds(1);

            Tap(run, On("sellhouse_1"));
            Assert.Same(Building("sellhouse_1"), Game.Controller.SelectedItem.Value);
            Assert.True(Shown(WindowType.BuildingInfoWindow));
            Assert.False(Shown(WindowType.JailHospitalInfoWindow));
            run.Seconds(1);

            // The second tap enters; a tap while the camera moves in, and one from inside, select nothing.
            Tap(run, On("sellhouse_1"));
            Tap(run, On("warehouse_1"));
            Assert.Null(Game.Controller.SelectedItem.Value);
            run.Seconds(1);
            // After a second the camera has settled: the city look is the interior, the building's
            // own look is Inside, and its info window has closed.
            Assert.Equal(LocationStates.Interrior, Game.Controller.City.Look.Value);
            Assert.Same(Building("sellhouse_1"), Game.Controller.City.CurrentInterrior.Value);
            Assert.Equal(BuildingConstants.BuildingLook.Inside, Building("sellhouse_1").Look.Value);
            Assert.False(Shown(WindowType.BuildingInfoWindow));

            Tap(run, On("warehouse_1"));
            Assert.Null(Game.Controller.SelectedItem.Value);
            // Inside, taps on buildings stay ignored, and the info window comes back only through
            // the HUD's building info button.
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_buildingInfoButton"));
            Assert.True(Shown(WindowType.BuildingInfoWindow));

            // Back leaves at once and the camera follows; a second back, already outside, is ignored.
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            Assert.Equal(LocationStates.Map, Game.Controller.City.Look.Value);
            Assert.False(Shown(WindowType.BuildingInfoWindow));
            run.Seconds(1);
            // After the first back the city look is Map at once, while the building's Outside look
            // and the end of the camera animation are checked only after the further seconds.
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            run.Seconds(1);
            Assert.Equal(BuildingConstants.BuildingLook.Outside, Building("sellhouse_1").Look.Value);
            Assert.False(Game.Controller.Camera.IsLookChangingAnimation);

            // warehouse_1 is not bought, so its tap opens the buying window rather than the info
            // window.
            Tap(run, On("warehouse_1"));
            Assert.True(Shown(WindowType.BuildingBuyingInfoWindow));
        }
    }

    [Fact]
    public void ADoubleTapEntersABuildingThatCanBeEnteredButNeitherTheJailNorOneForSale()
    {
        using (var run = new GameRun())
        {
            // Two run.Touch calls with no sleep between them count as one double tap, as the
            // tap-classification test below shows. The jail and warehouse_1, which is for sale,
            // neither enter nor select; growhouse_1 enters.
            run.Touch(On("jail_1"), On("jail_1"));
            run.Touch(On("jail_1"), On("jail_1"));
            run.Touch(On("warehouse_1"), On("warehouse_1"));
            run.Touch(On("warehouse_1"), On("warehouse_1"));
            run.Seconds(1);
            Assert.Equal(LocationStates.Map, Game.Controller.City.Look.Value);
            Assert.Null(Game.Controller.SelectedItem.Value);

            run.Touch(On("growhouse_1"), On("growhouse_1"));
            run.Touch(On("growhouse_1"), On("growhouse_1"));
            run.Seconds(1);
            Assert.Same(Building("growhouse_1"), Game.Controller.City.CurrentInterrior.Value);
        }
    }

    [Fact]
    public void ATapOnEmptyGroundASwipeAndAPinchDeselect()
    {
        using (var run = new GameRun())
        {
            // A world point the test treats as empty ground, turned into a screen point once,
            // before any of the actions runs.
            var ground = OnScreen(new Vector3(0, 0, -12));
            // Each action runs after a fresh selection of growhouse_1: a tap on the ground, a 60
            // px swipe, which is past the 25 px swipe threshold, and a pinch spreading from 400 to
            // 600 px.
            foreach (Action deselect in new Action[]
            {
                () => Tap(run, ground),
                () => run.Touch(ground, ground + new Vector2(30, 0), ground + new Vector2(60, 0)),
                () => Pinch(run, 400, 500, 600)
            })
            {
                Tap(run, On("growhouse_1"));
                run.Seconds(1);
                Assert.Same(Building("growhouse_1"), Game.Controller.SelectedItem.Value);
                deselect();
                Assert.Null(Game.Controller.SelectedItem.Value);
                Assert.False(Shown(WindowType.BuildingInfoWindow));
            }
        }
    }

    [Fact]
    public void ASwipePansTheCameraWithinTheCityAndAPinchZoomsItWithinItsLimits()
    {
        using (var run = new GameRun())
        {
            var camera = Camera.main;
            var start = camera.transform.position;
            var from = new Vector2(960, 540);
            // The first 30 px start the swipe and the next 300 px move the camera, which goes the
            // opposite way to the finger; the test expects 300 px × 30/1080 world units per pixel,
            // about 8.33 units, within ±0.01.
            run.Touch(from, from + new Vector2(30, 0), from + new Vector2(330, 0), from + new Vector2(330, 0));
            Assert.InRange(start.x - camera.transform.position.x, 300 * 30f / 1080 - 0.01f, 300 * 30f / 1080 + 0.01f);

            // Panning 3000 px stops where the view's edge meets the edge of the area (x = -60).
            run.Touch(Enumerable.Range(0, 12).Select(i => from + new Vector2(i * 300, 0)).ToArray());
            run.Seconds(1);
            // The lower bound is the area's edge plus half the view's width (orthographicSize ×
            // aspect), less 0.1; the upper bound is the starting x, so the camera has moved left
            // but not past the edge.
            Assert.InRange(camera.transform.position.x, -60 + camera.orthographicSize * camera.aspect - 0.1f, start.x);

            // The first two distances are equal, so the first Moved frame changes nothing.
            // Spreading to 2400 px zooms in to the minimum size of 10, narrowing from 2400 to 2000
            // zooms out part way, and closing to 100 px stops at the maximum of 30.
            Pinch(run, 400, 400, 2400);
            Assert.Equal(10f, camera.orthographicSize);
            Pinch(run, 2400, 2400, 2000);
            Assert.InRange(camera.orthographicSize, 10.1f, 30f);
            Pinch(run, 2400, 2400, 100);
            Assert.Equal(30f, camera.orthographicSize);

            // With zoom disabled, the same spreading pinch leaves the size at 30.
            Game.Controller.Camera.TrySetEnableZoom(false);
            Pinch(run, 400, 400, 2400);
            Assert.Equal(30f, camera.orthographicSize);
        }
    }

    [Fact]
    public void FindingAHumanCentersTheCameraOnHimOrEntersTheBuildingWhereHeWorks()
    {
        using (var run = new GameRun())
        {
            // The arrow of an earlier game in this process went with its scene; a fresh process has none.
            PointerController.Dispose();
            // employee_3 is out on the map. Focusing him selects him, puts the camera 100 units
            // back from him along its own forward axis, and shows the arrow, which is hidden again
            // after five more seconds.
            var citizen = Game.Controller.User.Humans.GetHuman("employee_3");
            var at = citizen.GetPresenter().transform.position;
            Game.Controller.FindHumanHint(citizen);
            run.Seconds(1);
            Assert.Same(citizen, Game.Controller.SelectedItem.Value);
            Assert.True(Vector3.Distance(at - Camera.main.transform.forward * 100, Camera.main.transform.position) < 0.01f);
            var arrow = Find<PointerPresenter>();
            Assert.True(arrow.gameObject.activeSelf);
            run.Seconds(5);
            Assert.False(arrow.gameObject.activeSelf);

            // Finding employee_1 enters radiostation_1, the building the test expects him to work
            // in.
            Game.Controller.FindHumanHint(Game.Controller.User.Humans.GetHuman("employee_1"));
            run.Seconds(1);
            Assert.Same(Building("radiostation_1"), Game.Controller.City.CurrentInterrior.Value);

            // A human whose presenter is inactive is neither selected nor followed: the camera
            // stays inside radiostation_1.
            var hidden = Game.Controller.User.Humans.GetHuman("employee_4");
            hidden.GetPresenter().gameObject.SetActive(false);
            Game.Controller.FindHumanHint(hidden);
            run.Seconds(1);
            Assert.Same(Building("radiostation_1"), Game.Controller.City.CurrentInterrior.Value);
            Assert.NotSame(hidden, Game.Controller.SelectedItem.Value);
        }
    }

    [Fact]
    public void BuyingABuildingInItsWindowSpendsItsPriceAndWithoutTheMoneyIsRefused()
    {
        using (var run = new GameRun())
        {
            // The wallet starts at 350, as the refused purchase shows. The price is 400, so the
            // first buy fails with an alert and spends nothing, and after adding 50 the second buy
            // leaves exactly 0.
            var wallet = Game.Controller.User.Wallet;
            Tap(run, On("warehouse_1"));
            // The window is looked up once and reused after it is reopened, so the test relies on
            // the same presenter instance serving every opening.
            var window = Find<BuildingBuyingInfoWindowPresenter>();
            Assert.Equal("$400", Field<UnityEngine.UI.Text>(window, "_buyPriceLabel").text);
            Assert.False(Field<UIButtonPresenter>(window, "_reachLevelButton").gameObject.activeSelf);
            Click(Field<UIButtonPresenter>(window, "_buyButton"));
            Assert.False(Building("warehouse_1").IsBought.Value);
            Assert.Equal(350f, wallet.Currency.Value);
            Assert.Equal("Not enough money!", Find<AlertWindowPresenter>().Message);
            Find<AlertWindowPresenter>().OnButton1Clicked();

            wallet.Add(50);
            run.Seconds(1);
            Tap(run, On("warehouse_1"));
            Click(Field<UIButtonPresenter>(window, "_buyButton"));
            Assert.True(Building("warehouse_1").IsBought.Value);
            Assert.Equal(1, Building("warehouse_1").Level.Value);
            Assert.Equal(0f, wallet.Currency.Value);
            Assert.False(Shown(WindowType.BuildingBuyingInfoWindow));
            Assert.Null(Game.Controller.SelectedItem.Value);

            run.Seconds(1);
            // growhouse_2 needs level 2: its window shows the reach-level button instead of buy,
            // and calling Upgrade on the locked controller throws InvalidOperationException.
            Tap(run, On("growhouse_2"));
            Assert.True(Field<UIButtonPresenter>(window, "_reachLevelButton").gameObject.activeSelf);
            Assert.False(Field<UIButtonPresenter>(window, "_buyButton").gameObject.activeSelf);
            Assert.Equal("Reach level 2", Field<UnityEngine.UI.Text>(window, "_needLevelLabel").text);
            Assert.Throws<InvalidOperationException>(() => Building("growhouse_2").Upgrade());
        }
    }

    [Fact]
    public void ReachingALevelUnlocksItsBuildingsAndASecondShopWithoutAWarehouseIsBoughtOnlyWhenConfirmed()
    {
        using (var run = new GameRun())
        {
            Game.Controller.User.Wallet.Add(1000);
            Tap(run, On("sellhouse_2"));
            var window = Find<BuildingBuyingInfoWindowPresenter>();
            Assert.True(Building("sellhouse_2").IsLocked.Value);
            Assert.True(Building("growhouse_2").IsLocked.Value);

            // Level 3 unlocks both level-locked buildings, and the buying window, already open,
            // shows its buy button without being reopened.
            Game.Controller.User.Experience.ClaimLevel(3);
            Assert.False(Building("sellhouse_2").IsLocked.Value);
            Assert.False(Building("growhouse_2").IsLocked.Value);
            Assert.True(Field<UIButtonPresenter>(window, "_buyButton").gameObject.activeSelf);

            float money = Game.Controller.User.Wallet.Currency.Value;
            // Without a warehouse a second shop asks first: No keeps the money, Yes buys.
            Click(Field<UIButtonPresenter>(window, "_buyButton"));
            Find<AlertWindowPresenter>().OnButton2Clicked();
            Assert.False(Building("sellhouse_2").IsBought.Value);
            // Upgrade on the controller raises the same confirmation as the buy button; the
            // alert's first button accepts it, and 600 is taken.
            Building("sellhouse_2").Upgrade();
            Find<AlertWindowPresenter>().OnButton1Clicked();
            Assert.True(Building("sellhouse_2").IsBought.Value);
            Assert.Equal(money - 600, Game.Controller.User.Wallet.Currency.Value);
        }
    }

    [Fact]
    public void AnUpgradeConfirmedInTheBuildingWindowUnlocksTheNextSlotAtTheNextPriceUpToTheLastLevel()
    {
        using (var run = new GameRun())
        {
            var growhouse = Building("growhouse_1");
            var wallet = Game.Controller.User.Wallet;
            // Taking 200 from the starting 350 leaves 150, half of the 300 that slot 1 costs.
            // After the refusal, adding 150 makes exactly 300, and the upgrade leaves 0.
            wallet.TrySubtract(200);
            Tap(run, On("growhouse_1"));
            var slots = Field<BuildingLevelItemPresenter[]>(Find<BuildingInfoWindowPresenter>(), "_unlockedContents");
            // Reads a slot's state from which of its state objects is active: Unlock is checked
            // first, then Lock, and otherwise the slot is Open.
            Func<int, string> state = i => Field<GameObject>(slots[i], "_stateUnlock").activeSelf ? "Unlock"
                : Field<GameObject>(slots[i], "_stateLock").activeSelf ? "Lock" : "Open";
            Assert.Equal(new[] { "Open", "Unlock", "Lock" }, Enumerable.Range(0, 3).Select(state));
            Assert.Equal("300$", Field<UnityEngine.UI.Text>(slots[1], "_upgradePrice").text);

            // The upgrade button raises an alert, which is closed with its first button whether it
            // reports missing money or asks to confirm.
            Click(slots[1].UpgradeButton);
            Assert.Equal("Not enough money!", Find<AlertWindowPresenter>().Message);
            Find<AlertWindowPresenter>().OnButton1Clicked();
            Assert.Equal(1, growhouse.Level.Value);

            wallet.Add(150);
            Click(slots[1].UpgradeButton);
            Find<AlertWindowPresenter>().OnButton1Clicked();
            run.Seconds(1);
            // Level 2 opens slot 1, gives the building 2 cells, shows the level-unlocked window,
            // and moves the Unlock state to slot 2 at 500$.
            Assert.Equal(2, growhouse.Level.Value);
            Assert.Equal(2, growhouse.CellsCount.Value);
            Assert.Equal(0f, wallet.Currency.Value);
            Assert.True(Find<LevelUnlockedWindowPresenter>().gameObject.activeSelf);
            Assert.Equal(new[] { "Open", "Open", "Unlock" }, Enumerable.Range(0, 3).Select(state));
            Assert.Equal("500$", Field<UnityEngine.UI.Text>(slots[2], "_upgradePrice").text);

            wallet.Add(500);
            Click(slots[2].UpgradeButton);
            Find<AlertWindowPresenter>().OnButton1Clicked();
            Assert.Equal(3, growhouse.Level.Value);
            // Level 3 is the last level here: UpgradePrice is int.MaxValue, and IsCanUpgrade stays
            // false even with a million added.
            Assert.Equal(int.MaxValue, growhouse.UpgradePrice);
            wallet.Add(1000000);
            Assert.False(growhouse.IsCanUpgrade());
        }
    }

    [Fact]
    public void AnItemUsedOnABuildingSlotAddsItsBuffAndRemovingItTakesItBackToTheInventory()
    {
        using (var run = new GameRun())
        {
            var inventory = Game.Controller.User.Inventory;
            var lamp = inventory.GetItemType("item_lamp");
            // One lamp goes into the inventory, and the cap cannot go into the slot. employee_3 is
            // put to work in growhouse_1 so that a grow speed exists for the item to multiply.
            inventory.Add(lamp);
            var growhouse = Building("growhouse_1");
            Assert.True(Game.Controller.User.Employees.HireEmployee("employee_3"));
            growhouse.AddEmployee(Game.Controller.User.Employees.GetEmployee("employee_3"));
            Tap(run, On("growhouse_1"));
            var slot = Field<BuildingLevelItemPresenter[]>(Find<BuildingInfoWindowPresenter>(), "_unlockedContents")[0].ItemButton;
            Assert.False(slot.CanAssignItem(inventory.GetItemType("item_cap")));

            Click(slot);
            Assert.True(Shown(WindowType.InventoryWindow));
            // The inventory's Use, raised as its panel does (the panel itself opens only over a slot inside the list's rect).
            var inventoryWindow = Find<InventoryWindowPresenter>();
            // The use panel's private OnItemUseEvent field is read by reflection and invoked with
            // the inventory slot button that holds the lamp.
            var use = (Action<IItemContainer>)typeof(InventoryUsePanelPresenter)
                .GetField("OnItemUseEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inventoryWindow.UsePanelPresenter);
            use(Field<List<InventorySlotPresenter>>(inventoryWindow, "_slots").First(s => s.Item != null && s.Item.Type == lamp).SlotButton);
            Assert.Same(lamp, growhouse.Items[0].Type);
            // An item multiplies the staff's grow speed (4 intelligence: 0.04) by 1 + its buff.
            Assert.Equal(0.05f, growhouse.Buffs[BuffTypes.Item_GrowSpeedBuff], 5);
            Assert.Equal(0, inventory.GetItem(lamp).Count.Value);

            // A second press on the filled slot opens the remove panel. Its button and the alert's
            // second button take the lamp out, the speed returns to 0.04 and the lamp's count to
            // 1.
            Click(slot);
            Click(Field<UIButtonPresenter>(Field<BuildingInfoItemRemovePanelPresenter>(Find<BuildingInfoWindowPresenter>(), "_removeItemPanelPresenter"), "_button"));
            Find<AlertWindowPresenter>().OnButton2Clicked();
            Assert.Null(growhouse.Items[0]);
            Assert.Equal(0.04f, growhouse.Buffs[BuffTypes.Item_GrowSpeedBuff], 5);
            Assert.Equal(1, inventory.GetItem(lamp).Count.Value);
        }
    }

    [Fact]
    public void AlertsShowForTheirConditionsOnlyFromOutsideAndATapOnOneEntersItsBuilding()
    {
        using (var run = new GameRun())
        {
            // Finds the active alert whose parent is named after the building id plus
            // _AlertSprites; SingleOrDefault gives null when none is active and throws if two are.
            Func<string, BuildingAlertPresenter> shown = id => UnityEngine.Object.FindObjectsOfType(typeof(BuildingAlertPresenter))
                .Cast<BuildingAlertPresenter>().SingleOrDefault(a => a.IsActive && a.transform.parent.name == id + "_AlertSprites");
            run.Seconds(1);
            // After one second, a fresh game shows Plant on growhouse_1, NoStock on sellhouse_1
            // and nothing on warehouse_1.
            Assert.Equal(BuildingAlerts.AlertType.Plant, shown("growhouse_1").AlertType);
            Assert.Equal(BuildingAlerts.AlertType.NoStock, shown("sellhouse_1").AlertType);
            Assert.Null(shown("warehouse_1"));

            // Tapping the alert icon itself enters its building, and inside, no alert is shown for
            // it.
            Tap(run, OnScreen(shown("growhouse_1").transform.position));
            run.Seconds(1);
            Assert.Same(Building("growhouse_1"), Game.Controller.City.CurrentInterrior.Value);
            Assert.Null(shown("growhouse_1"));
        }
    }

    [Fact]
    public void AMoveOfMoreThan25PixelsIsASwipeNotATapAndTwoTapsOver40PixelsApartAreTwoTaps()
    {
        using (var run = new GameRun())
        {
            var taps = new List<string>();
            // Handlers added to the input manager for this run log each gesture in the order it
            // arrives.
            InputManager.Instance.OnSimpleTap += g => taps.Add("tap");
            InputManager.Instance.OnDoubleTap += g => taps.Add("double");
            InputManager.Instance.OnSwipeStart += g => taps.Add("swipe");
            var at = new Vector2(960, 200);
            // A move of (20, 10), about 22.4 px, stays a tap; a move of 26 px becomes a swipe and
            // raises no tap.
            run.Touch(at, at + new Vector2(20, 0), at + new Vector2(20, 10));
            Thread.Sleep(250);
            run.Frames(1);
            run.Touch(at, at + new Vector2(26, 0), at + new Vector2(26, 0));
            Assert.Equal(new[] { "tap", "swipe" }, taps);

            taps.Clear();
            // Two touches 40 px apart give two single taps, delivered after the sleep; 39 px apart
            // they give one double tap.
            run.Touch(at, at);
            run.Touch(at + new Vector2(40, 0), at + new Vector2(40, 0));
            Thread.Sleep(250);
            run.Frames(1);
            run.Touch(at, at);
            run.Touch(at + new Vector2(39, 0), at + new Vector2(39, 0));
            Thread.Sleep(250);
            run.Frames(1);
            Assert.Equal(new[] { "tap", "tap", "double" }, taps);
        }
    }

    [Fact]
    public void WhileInteractionIsDisabledOnlyTheEnabledBuildingsTakeTapsAndDoubleTapsCanBeTurnedOff()
    {
        using (var run = new GameRun())
        {
            // Between DisableAllBegin and DisableAllEnd, only the ids passed to EnableInteractive
            // respond to taps.
            Game.Interaction.DisableAllBegin();
            Game.Interaction.EnableInteractive(new[] { "sellhouse_1" });
            Tap(run, On("growhouse_1"));
            Assert.Null(Game.Controller.SelectedItem.Value);
            Tap(run, On("sellhouse_1"));
            Assert.Same(Building("sellhouse_1"), Game.Controller.SelectedItem.Value);

            Game.Interaction.DisableAllEnd();
            // DisableDoubleTap keeps growhouse_1 from being entered by a double tap, while a
            // single tap still selects it.
            Game.Interaction.DisableDoubleTap(new[] { "growhouse_1" });
            run.Seconds(1);
            run.Touch(On("growhouse_1"), On("growhouse_1"));
            run.Touch(On("growhouse_1"), On("growhouse_1"));
            run.Seconds(1);
            Assert.Equal(LocationStates.Map, Game.Controller.City.Look.Value);
            Tap(run, On("growhouse_1"));
            Assert.Same(Building("growhouse_1"), Game.Controller.SelectedItem.Value);
        }
    }

    [Fact]
    public void ACrewMemberDraggedOverABoughtBuildingTakesTheCameraInsideAndIsDroppedIntoItsStaffButNotOverOneForSale()
    {
        using (var run = new GameRun())
        {
            Assert.True(Game.Controller.User.Employees.HireEmployee("employee_3"));
            var crew = Game.Controller.User.Humans.GetHuman("employee_3").GetPresenter();
            var pool = ViewController.Instance.HumanPoolPresenter;
            // The human presenter may not be active in the pool yet. It is activated, enabled,
            // placed at (-12, 0, 0.5) and given zero speed so that it stays under the finger.
            if (!pool.IsHumanActivated(crew))
            {
                pool.ActivateHuman(crew);
            }
            crew.Controller.SetEnabled(true);
            crew.Controller.Position.Set(new Vector3(-12, 0, 0.5f));
            crew.HumanMovementComponent.Speed = 0;

            // A long press (1 s of real time) starts the drag; the camera zooms out for it.
            Vector2 at = OnScreen(crew.transform.position);
            // Began, then a 1.1 s sleep that passes the 1 s press, then ten Stationary frames in
            // which the drag starts.
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
            run.Frames(1);
            Thread.Sleep(1100);
            for (int i = 0; i < 10; i++)
            {
                Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Stationary, position = at });
                run.Frames(1);
            }
            Assert.Same(crew.DragController, DragAndDropManager.Instance.CurrentDragObject);
            foreach (string id in new[] { "warehouse_1", "growhouse_1" })
            {
                // Ten Moved frames over each building. Over warehouse_1, which is for sale, the
                // camera does not start moving; over growhouse_1 it starts to go inside.
                at = OnScreen(View(id).transform.position + new Vector3(0, 0, 3));
                for (int i = 0; i < 10; i++)
                {
                    Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = at });
                    run.Frames(1);
                }
                Assert.Equal(id == "growhouse_1", Game.Controller.Camera.IsLookChangingAnimation);
            }
            // Waits until the camera is inside growhouse_1; ending the touch there drops the crew
            // member into its staff and clears the drag.
            run.Until(() => Game.Controller.City.CurrentInterrior.Value == Building("growhouse_1"), "inside growhouse_1");
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
            run.Seconds(1);
            Assert.Null(DragAndDropManager.Instance.CurrentDragObject);
            Assert.True(Building("growhouse_1").ContainsEmployee(Game.Controller.User.Employees.GetEmployee("employee_3")));
        }
    }
}
