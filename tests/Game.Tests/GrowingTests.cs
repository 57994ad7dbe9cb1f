/*
 * Tests planting, watering, harvesting, the seed shop, autoplanting, the bin and growth while the
 * game is closed. Each test boots the game through GameRun and drives it with taps at screen
 * points, with direct onClick invocations, and with private fields read through Fields.Field. The
 * helpers look up the controller, the grow house and its planters again on every call, so they
 * return the new objects after run.Restart. Most tests add seeds, enter the house, plant through
 * the picker and then advance game time with Pass, which runs 1 s frames instead of GameRun's 0.1
 * s frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Messaging;
using Extensions;
using NotificationScripts;
using PlantsModels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class GrowingTests
{
    /// <summary>
    /// An expression-bodied property, so it is evaluated through Game.Controller on every access
    /// and follows a restarted game.
    /// </summary>
    private static IPlantingController Planting => Game.Controller.User.Planting;

    /// <summary>
    /// Passing true to GetComponentInChildren includes inactive children, so the presenter is found
    /// even while the house interior is not on screen.
    /// </summary>
    private static GrowHouseBehaviourPresenter House =>
        ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1").GetComponentInChildren<GrowHouseBehaviourPresenter>(true);

    private static PlanterPresenter Planter(int i) => House.Planters[i];

    /// <summary>
    /// Returns 0 when GetSeed gives null. The first test shows that a strain whose last seed is
    /// used up has no seed entry at all.
    /// </summary>
    private static int SeedsOf(string strain) => Planting.GetSeed(strain)?.Count.Value ?? 0;

    /// <summary>
    /// Without includeInactive, FindObjectsOfType returns only active objects. A null filter
    /// accepts the first one found, and the result is null when nothing matches.
    /// </summary>
    private static T Find<T>(Func<T, bool> which = null) where T : Object =>
        Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(which ?? (t => true));

    private static bool Shown(WindowType type) => WindowsPool.Instance.ContainsActiveWidnow(type);

    /// <summary>
    /// Returns null when no alert is active, so tests can compare the message directly with an
    /// expected string.
    /// </summary>
    private static string Alert() => Find<AlertWindowPresenter>(a => a.isActiveAndEnabled)?.Message;

    /// <summary>
    /// Invoking onClick runs the listeners without any pointer or raycast, so any refusal a test
    /// checks for must come from the listener's own code.
    /// </summary>
    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    /// <summary>The planter's dynamic button (_plantButton, _wateringButton, _harvestButton) while it is shown.</summary>
    private static UnityEngine.UI.Button Dynamic(int planter, string button)
    {
        // Reads the planter's button holder by name, then its _button object. A hidden button maps
        // to null, so tests can assert that it is absent.
        GameObject shown = Field<GameObject>(Field<object>(Planter(planter), button), "_button");
        return shown != null && shown.activeInHierarchy ? shown.GetComponent<UnityEngine.UI.Button>() : null;
    }

    /// <summary>A single tap reaches the game 0.2 s of real time after the finger lifts.</summary>
    private static void Tap(GameRun run, Vector3 world)
    {
        // WorldToScreenPoint returns a Vector3; assigning it to a Vector2 drops the depth.
        Vector2 at = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        run.Frames(1);
        // The finger goes down and up in separate frames, so the game sees a Began touch and then
        // an Ended touch.
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
        run.Frames(1);
        // Sleeps 250 ms of real time to pass the 0.2 s delay after the lift, so the third frame is
        // the one that delivers the tap.
        Thread.Sleep(250);
        run.Frames(1);
    }

    /// <summary>
    /// Aims half a unit above the planter's origin.
    /// </summary>
    private static void TapPlanter(GameRun run, int i) => Tap(run, Planter(i).transform.position + Vector3.up * 0.5f);

    /// <summary>Two taps on the grow house: the first selects it, the second goes inside.</summary>
    private static void EnterHouse(GameRun run)
    {
        // Both taps hit the same point, two units above the building's position.
        Vector3 door = ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1").transform.position + Vector3.up * 2;
        Tap(run, door);
        // Seconds(1) runs ten 0.1 s frames between the taps, and Seconds(2) runs twenty frames
        // after entering.
        run.Seconds(1);
        Tap(run, door);
        run.Seconds(2);
    }

    /// <summary>Game time in 1 s frames.</summary>
    private static void Pass(float seconds) => EngineLoop.Run((int)Math.Ceiling(seconds), 1f);

    /// <summary>
    /// A tap on the empty planter opens the picker; its slot of the strain selected, the use button of the open picker
    /// plants. An ad shown at the selection closes the picker: the planter is tapped again.
    /// </summary>
    private static void PlantFromPicker(GameRun run, int planter, string strain)
    {
        // Allows at most three attempts: on the fourth pass (i == 3) the assert fails with the
        // given message.
        for (int i = 0; ; i++)
        {
            Assert.True(i < 3, "the picker open after a selection");
            TapPlanter(run, planter);
            // The picker is fetched before the selection because the selection may close it; Shown
            // then tells whether it is still open.
            var picker = Find<ProductSelectWindowPresenter>();
            // First throws when no slot holds the strain. The ?. skips slots with no strain.
            Field<List<PlantsBtnPresenter>>(picker, "_productBtns").First(s => s.PlantStrain?.StrainName == strain).OnSelect(null);
            if (Shown(WindowType.ProductSelectWindow))
            {
                Click(Field<UIButtonPresenter>(picker.UsePanelPresenter, "_button"));
                return;
            }
        }
    }

    [Fact]
    public void ATapOnAnEmptyPlanterOpensThePickerWhoseUseButtonPlantsASeedThereAndBusyOrSeedlessPlantersRefuse()
    {
        using (var run = new GameRun())
        {
            // A fresh game already holds two Kush seeds: adding one here gives the 3 asserted
            // below.
            Planting.AddSeed(Planting.GetStrain("Kush"), 1);
            Planting.AddSeed(Planting.GetStrain("Haze"), 1);
            var started = new Posted<StartGrowStrainMessage>();
            var added = new List<object>();
            // The observer records the StrainKey of each notification's data, so that it can be
            // compared by reference with the planted strain.
            NotificationCenter.Instance.AddObserver(n => added.Add(n.Data["StrainKey"]), "AddNewPlantStrainNotification");
            EnterHouse(run);

            // A tap on the empty planter 1 both selects it and opens the picker.
            TapPlanter(run, 1);
            Assert.True(Planter(1).Controller.IsSelected.Value);
            Assert.True(Shown(WindowType.ProductSelectWindow));
            var picker = Find<ProductSelectWindowPresenter>();
            Field<List<PlantsBtnPresenter>>(picker, "_productBtns").First(s => s.PlantStrain?.StrainName == "Haze").OnSelect(null);
            Assert.True(picker.UsePanelPresenter.IsVisible);
            Click(Field<UIButtonPresenter>(picker.UsePanelPresenter, "_button"));

            var plant = Planter(1).Controller.CurrentPlant;
            Assert.Equal("Haze", plant.Strain.StrainName);
            // Haze had only the one seed added here, so planting it removes the whole seed entry
            // while the Kush count stays at 3.
            Assert.Null(Planting.GetSeed("Haze"));
            Assert.Equal(3, SeedsOf("Kush"));
            Assert.NotNull(Planter(1).CurrentPlant);
            Assert.True(Shown(WindowType.PlantGrowProcessWindow));
            Assert.Equal("Haze", started.All.Single().StrainName);
            Assert.Same(plant.Strain, added.Single());

            // A busy planter refuses: it shows the alert, keeps its plant and spends no Kush seed.
            Planter(1).AddNewPlantStrain(Planting.GetStrain("Kush"));
            Assert.Equal("The planter is busy!", Alert());
            Assert.Same(plant, Planter(1).Controller.CurrentPlant);
            Assert.Equal(3, SeedsOf("Kush"));

            // No Haze seeds remain, so planter 0 stays empty and no second start message is
            // posted.
            Planter(0).AddNewPlantStrain(Planting.GetStrain("Haze"));
            Assert.Null(Planter(0).Controller.CurrentPlant);
            Assert.Single(started.All);

            // Tapping planter 1 while the picker is open for planter 0 deselects planter 0 and
            // closes the picker. Planter 1 is busy, so no picker opens for it.
            TapPlanter(run, 0);
            Assert.True(Shown(WindowType.ProductSelectWindow));
            TapPlanter(run, 1);
            Assert.False(Planter(0).Controller.IsSelected.Value);
            Assert.False(Shown(WindowType.ProductSelectWindow));
        }
    }

    [Fact]
    public void ASeedCardFromTheShopBuysOneSeedForItsPriceAndIsRefusedWithoutTheMoneyOrForALockedStrain()
    {
        using (var run = new GameRun())
        {
            var bought = new Posted<SeedsBuyMessage>();
            // The shop is reached the way a player reaches it: through the HUD's collection button
            // and then the shop tab.
            Click(Field<UIButtonPresenter>(Object.FindObjectOfType<InGameHUDController>(), "_collectionButton"));
            var collection = (CollectionWindowController)WindowsPool.Instance.GetWindowControllerByType(WindowType.CollectionWindow);
            collection.OpenShopTab();
            var items = collection.GetPresenter().GetComponentsInChildren<SeedItemPresenter>(true).Where(i => i.PlantStrainInfo != null).ToList();
            // Only items that carry strain info are compared, in the order they appear in the
            // shop.
            Assert.Equal(new[] { "Kush", "Haze", "Diesel" }, items.Select(i => i.PlantStrainInfo.StrainName));

            // Diesel is still locked in a new game, so its item opens no card.
            Click(items.Single(i => i.PlantStrainInfo.StrainName == "Diesel"));
            Assert.False(Shown(WindowType.SeedCardWindow));
            Click(items.Single(i => i.PlantStrainInfo.StrainName == "Kush"));
            Assert.True(Shown(WindowType.SeedCardWindow));
            var card = Find<SeedCardWindowPresenter>();
            var buy = Field<UIButtonPresenter>(card, "_buyButton");
            Click(buy);
            Click(buy);
            Assert.Equal(330f, Game.Controller.User.Wallet.Currency.Value);
            // The fresh game's 2 Kush seeds plus the 2 bought make 4, and the card's stock label
            // follows the count.
            Assert.Equal(4, SeedsOf("Kush"));
            Assert.Equal("4", Field<UILabelPresenter>(card, "_seedCountInStock").GetText());
            Assert.Equal(2, bought.All.Count);

            // 330 minus 325 leaves 5, which is too little for another seed: the third buy changes
            // nothing and posts no message.
            Game.Controller.User.Wallet.TrySubtract(325);
            Click(buy);
            Assert.Equal(5f, Game.Controller.User.Wallet.Currency.Value);
            Assert.Equal(4, SeedsOf("Kush"));
            Assert.Equal(2, bought.All.Count);

            // After level 4 is claimed, Diesel is unlocked and its item fills the same card
            // presenter, now labelled Diesel.
            Game.Controller.User.Experience.ClaimLevel(4);
            Assert.False(Planting.GetStrain("Diesel").IsLocked.Value);
            Click(items.Single(i => i.PlantStrainInfo.StrainName == "Diesel"));
            Assert.Equal("Diesel", Field<UILabelPresenter>(card, "_strainName").GetText());
        }
    }

    [Fact]
    public void WateringInsideAStatesWindowAddsItsBonusOnceAndTheGrowWindowFollowsTheTimerUntilRipe()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 1);
            var bonuses = new Posted<WateringBonusMessage>();
            EnterHouse(run);
            PlantFromPicker(run, 0, "Kush");
            var plant = (PlantEntity)Planter(0).Controller.CurrentPlant;
            var remaining = Field<UILabelPresenter>(Find<PlantGrowProcessWindowPresenter>(), "_labelPresenter");
            string before = remaining.GetText();

            // After 10 s no watering period is open and the button is hidden. Here the asserts
            // read Succesful as 4 after a direct WateringStart.
            Pass(10);
            Assert.False(plant.WateringPeriodActive.Value);
            Assert.Null(Dynamic(0, "_wateringButton"));
            Planter(0).Controller.WateringStart();
            Assert.Equal(4, plant.Succesful.Value);
            Assert.NotEqual(before, remaining.GetText());

            // After 23 s in total the plant is in Vegetation and a watering period is open. One
            // click raises Succesful to 5 and closes the period, and a later WateringStart adds
            // nothing.
            Pass(13);
            Assert.Equal(GameConstants.Plant.GrowthStates.Vegetation, plant.GrowController.State.Value);
            Assert.True(plant.WateringPeriodActive.Value);
            Dynamic(0, "_wateringButton").onClick.Invoke();
            Assert.Equal(5, plant.Succesful.Value);
            Assert.Equal(1, plant.WateringsCount.Value);
            Assert.False(plant.WateringPeriodActive.Value);
            Assert.Null(Dynamic(0, "_wateringButton"));
            Planter(0).Controller.WateringStart();
            Assert.Equal(5, plant.Succesful.Value);
            Assert.Equal("Kush", bonuses.All.Single().StrainName);

            Assert.True(Shown(WindowType.PlantGrowProcessWindow));
            // After 63 s in total the plant is ripe: the grow window has closed and the harvest
            // button shows. Watering now adds nothing.
            Pass(40);
            Assert.True(plant.CanHarvest);
            Assert.False(Shown(WindowType.PlantGrowProcessWindow));
            Assert.NotNull(Dynamic(0, "_harvestButton"));
            Planter(0).Controller.WateringStart();
            Assert.Equal(5, plant.Succesful.Value);
        }
    }

    [Fact]
    public void AHarvestFillsAnEmptyJarGivesXpAndMayDropASeedAndThePlanterKeepsItsStrain()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 1);
            var grown = new Posted<GrowStrainMessage>();
            var seedDrops = new Posted<PickupSeed>();
            EnterHouse(run);
            PlantFromPicker(run, 0, "Kush");
            // Sixty-one 1 s frames are enough for a Kush plant to ripen.
            Pass(61);

            Dynamic(0, "_harvestButton").onClick.Invoke();
            Assert.Null(Planter(0).Controller.CurrentPlant);
            Assert.Null(Planter(0).CurrentPlant);
            // The planter is empty after the harvest but its state still names Kush as the last
            // strain, which autoplanting reuses.
            Assert.Equal("Kush", ((PlanterController)Planter(0).Controller).GetState().LastPlantStrainName);
            var jar = House.Controller.Containers[0];
            // The harvest first only reserves 4 cells in jar 0; no GrowStrainMessage has been
            // posted yet.
            Assert.Equal(4, jar.ReservedCells);
            Assert.Empty(grown.All);

            // After 8 s the reservation becomes the load: 4 cells of Kush, one message of amount
            // 4, and 10 experience.
            Pass(8);
            Assert.Equal(0, jar.ReservedCells);
            Assert.Equal(4, jar.LoadedCells);
            Assert.Equal("Kush", jar.PlantStrain.Value.StrainName);
            Assert.Equal(4, grown.All.Single().Amount);
            Assert.Equal(10, Game.Controller.User.Experience.CurrentExperience.Value);
            // Seeds go from 2 plus 1 added, minus 1 planted, to 2. Each PickupSeed message is
            // counted as one extra seed.
            Assert.Equal(2 + seedDrops.All.Count, SeedsOf("Kush"));
        }
    }

    [Fact]
    public void AHarvestThatDoesNotFitLeavesTheRestOnThePlantAndAlertsOnceThatTheStorageIsFull()
    {
        using (var run = new GameRun())
        {
            var kush = Planting.GetStrain("Kush");
            Planting.AddSeed(kush, 2);
            EnterHouse(run);
            PlantFromPicker(run, 0, "Kush");
            PlantFromPicker(run, 1, "Kush");
            Pass(61);
            var jars = House.Controller.Containers;
            // Fills the jars in advance: jar 0 gets 8 Kush and every other jar gets 10 Haze, each
            // reserved and then added.
            for (int i = 0; i < jars.Count; i++)
            {
                var load = new Harvest(i == 0 ? kush : Planting.GetStrain("Haze"), i == 0 ? 8 : 10);
                jars[i].ReserveCells(load, load.Amount);
                jars[i].AddHarvest(load);
            }

            // Only the part that fits is reserved (2 cells in jar 0). The plant stays harvestable
            // and the alert appears.
            Planter(0).Controller.Harvest();
            Assert.Equal(2, jars[0].ReservedCells);
            Assert.True(Planter(0).Controller.CanHarvest());
            Assert.Equal("The storage is full!", Alert());
            Planter(1).Controller.Harvest();
            // The second planter's harvest finds no space, and only one alert window is active.
            Assert.Single(Object.FindObjectsOfType(typeof(AlertWindowPresenter)).Cast<AlertWindowPresenter>(), a => a.isActiveAndEnabled);
            Assert.True(Planter(1).Controller.CanHarvest());
            Assert.Equal(0, jars[0].FreeCells);

            // The unharvested rest of the yield is saved and still has the same value after a
            // restart.
            int rest = Yield(0);
            Game.SaveState();
            run.Restart();
            Assert.Equal(rest, Yield(0));
        }
    }

    [Fact]
    public void AutoplantingTurnsOnlyWithAStaffMemberPostedWhoThenHarvestsAndReplantsTheLastStrain()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 2);
            EnterHouse(run);
            PlantFromPicker(run, 0, "Kush");
            var planter = (PlanterController)Planter(0).Controller;
            var autoplanting = Field<AutoplantingButton>(Find<PlantGrowProcessWindowPresenter>(), "_autoplantingButton");
            var toggle = Field<UIButtonPresenter>(autoplanting, "_uiButtonPresenter");
            // With no staff member posted, the toggle is Disabled and a click changes neither its
            // state nor the planter.
            Assert.Equal(AutoplantingState.Disabled, autoplanting.State);
            Click(toggle);
            Assert.Equal(AutoplantingState.Disabled, autoplanting.State);
            Assert.False(planter.Autoplanting.Value);

            var employees = Game.Controller.User.Employees;
            employees.HireEmployee("employee_4");
            House.Controller.Building.AddEmployee(employees.GetEmployee("employee_4"));
            // Waits at most 600 frames (60 s at 0.1 s) for the hired employee to reach the
            // planter.
            run.Until(() => planter.AssignedStaff.Value != null, "the staff member at his point", 600);
            // Tapping the planter again makes the toggle read Enabled.
            TapPlanter(run, 0);
            Assert.Equal(AutoplantingState.Enabled, autoplanting.State);
            Click(toggle);
            Assert.Equal(AutoplantingState.Turned, autoplanting.State);
            Assert.True(planter.Autoplanting.Value);
            var first = planter.CurrentPlant;

            // The staff member harvests and replants, so the planter's current plant is replaced
            // by a new one.
            run.Until(() => planter.CurrentPlant != first, "the harvest at the plant's end", 600);
            Assert.Equal("Kush", planter.CurrentPlant.Strain.StrainName);
            // Seeds go 2 plus 2 added, minus 1 planted by hand, minus 1 replanted, leaving 2.
            Assert.Equal(2, SeedsOf("Kush"));
            Assert.Equal(5, House.Controller.Containers[0].ReservedCells); // 4, and 1 for the staff member's intelligence

            // A further click turns autoplanting back off, and the toggle returns to Enabled.
            Click(toggle);
            Assert.Equal(AutoplantingState.Enabled, autoplanting.State);
            Assert.False(planter.Autoplanting.Value);
        }
    }

    [Fact]
    public void TheStaffAutoPlantTaskPlantsTheLastStrainOnlyWithAutoplantingOnAndThePlanterEmpty()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 2);
            EnterHouse(run);
            PlantFromPicker(run, 0, "Kush");
            var planter = Planter(0).Controller;
            var task = new ExecuteAutoPlantTask();
            var context = new Core.Data.DynamicContext();
            // The task reads its planter from the context under the key PlanterController, so Init
            // must follow this Set.
            context.Set("PlanterController", planter);
            task.Init(context);

            // An empty planter with autoplanting off makes the task fail.
            planter.RemoveCurrentPlant();
            Assert.Equal(Behaviour.NodeState.Failed, task.Tick(0.1f));
            planter.Autoplanting.Set(true);
            // Plant spends a seed (3 to 2), so the busy planter makes the task fail.
            planter.Plant();
            Assert.Equal(Behaviour.NodeState.Failed, task.Tick(0.1f));
            Assert.Equal(2, SeedsOf("Kush"));
            planter.RemoveCurrentPlant();
            // Empty planter, autoplanting on and seeds available: the task succeeds, replants Kush
            // and spends a seed (3 to 2).
            Planting.AddSeed(Planting.GetStrain("Kush"), 1);
            Assert.Equal(Behaviour.NodeState.Succeed, task.Tick(0.1f));
            Assert.Equal("Kush", planter.CurrentPlant.Strain.StrainName);
            Assert.Equal(2, SeedsOf("Kush"));
        }
    }

    [Fact]
    public void TheBinDeletesTheSelectedPlantOnceConfirmedAndForgetsTheSelectionWhenTheLookChanges()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 2);
            var bin = Field<UIButtonPresenter>(Game.Controller.InGameHUDController.GetComponentInChildren<BinPresenter>(true), "_buttonPresenter");
            // The bin is hidden outside the house. Inside, it stays non-interactive until a
            // planted planter is selected.
            Assert.False(bin.isActiveAndEnabled);
            EnterHouse(run);
            Assert.False(bin.IsInteractive.Value);
            PlantFromPicker(run, 0, "Kush");
            PlantFromPicker(run, 1, "Kush");
            // Planter 1 was planted last, so it is the selected one.
            Assert.True(bin.IsInteractive.Value);

            Click(bin);
            Assert.Equal("Are you sure you want to delete this plant?", Alert());
            // The second button confirms: only planter 1 is cleared, and planter 0 keeps its
            // plant.
            Find<AlertWindowPresenter>(a => a.isActiveAndEnabled).OnButton2Clicked();
            Assert.Null(Planter(1).Controller.CurrentPlant);
            Assert.Null(Planter(1).CurrentPlant);
            Assert.NotNull(Planter(0).Controller.CurrentPlant);
            // CleanUp on the already cleared presenter throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Planter(1).CleanUp());

            TapPlanter(run, 0);
            Assert.True(bin.IsInteractive.Value);
            // The back button leaves the house and hides the bin. On re-entry nothing is selected,
            // so it is not interactive.
            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            Assert.False(bin.isActiveAndEnabled);
            EnterHouse(run);
            Assert.False(bin.IsInteractive.Value);
        }
    }

    [Fact]
    public void TheBinDeletesAStrainSelectedInThePickerWithAllItsSeedsOnceConfirmed()
    {
        using (var run = new GameRun())
        {
            Planting.AddSeed(Planting.GetStrain("Kush"), 1);
            Planting.AddSeed(Planting.GetStrain("Haze"), 3);
            EnterHouse(run);
            TapPlanter(run, 0);
            var slots = Field<List<PlantsBtnPresenter>>(Find<ProductSelectWindowPresenter>(), "_productBtns");
            slots.First(s => s.PlantStrain?.StrainName == "Haze").OnSelect(null);

            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController.GetComponentInChildren<BinPresenter>(), "_buttonPresenter"));
            // With a strain selected in the picker, the bin asks to delete the strain instead of a
            // plant.
            Assert.StartsWith("If you delete the strain", Alert());
            Find<AlertWindowPresenter>(a => a.isActiveAndEnabled).OnButton2Clicked();
            // All three Haze seeds go, the picker keeps only the Kush slot, and removing a Haze
            // seed afterwards throws.
            Assert.Null(Planting.GetSeed("Haze"));
            Assert.Equal(new[] { "Kush" }, slots.Where(s => s.PlantStrain != null).Select(s => s.PlantStrain.StrainName));
            Assert.Throws<InvalidOperationException>(() => Planting.RemoveSeed("Haze", 1));
        }
    }

    /// <summary>Saves the game dated seconds earlier, as if it had been closed that long, and starts it again.</summary>
    private static void Reopen(GameRun run, int seconds)
    {
        Game.SaveState();
        string file = System.IO.Path.Combine(Application.persistentDataPath, "State", "gamestate.json");
        string state = System.IO.File.ReadAllText(file);
        // Moves the saved WroteTime back by the given number of seconds and writes it in the
        // round-trip format. The restarted game then counts that gap as time spent closed.
        state = System.Text.RegularExpressions.Regex.Replace(state, "\"WroteTime\": *\"([^\"]+)\"",
            m => "\"WroteTime\": \"" + DateTime.Parse(m.Groups[1].Value).AddSeconds(-seconds).ToString("o") + "\"");
        System.IO.File.WriteAllText(file, state);
        run.Restart();
    }

    /// <summary>
    /// Reads the plant's private _yield property, which holds the part of the harvest still on the
    /// plant.
    /// </summary>
    private static int Yield(int planter) => Field<IntProperty>(Planter(planter).Controller.CurrentPlant, "_yield").Value;

    private static IPlantGrowController Growth(int planter) => Planter(planter).Controller.CurrentPlant.GrowController;

    [Fact]
    public void APlantGrowsWhileTheGameIsClosedUnlessPausedAndABuffChangeKeepsItsShareDone()
    {
        using (var run = new GameRun())
        {
            var kush = Planting.GetStrain("Kush");
            Planting.AddSeed(kush, 2);
            // Planted directly through the presenter, without entering the house or using the
            // picker.
            Planter(0).AddNewPlantStrain(kush);
            Planter(1).AddNewPlantStrain(kush);
            Pass(15);
            Planter(1).Controller.CurrentPlant.Pause();
            // 15 s of growth puts the progress at about a quarter (between 0.24 and 0.27).
            Assert.InRange(Growth(0).GrowProgress.Value, 0.24f, 0.27f);
            float share = Growth(0).GrowProgress.Value;

            var inventory = Game.Controller.User.Inventory;
            var lamp = inventory.GetItemType("item_lamp");
            inventory.Add(lamp, 1);
            // The lamp multiplies the grow speed that the staff give (employee_3: 0.04) by 1.25.
            Assert.True(Game.Controller.User.Employees.HireEmployee("employee_3"));
            Game.Controller.City.GetBuilding("growhouse_1").AddEmployee(Game.Controller.User.Employees.GetEmployee("employee_3"));
            // Adding the employee and the lamp changes the grow speed on the next frame while
            // leaving the share already done unchanged.
            Game.Controller.City.GetBuilding("growhouse_1").AddItem(inventory.RemoveAndUse(lamp), 0);
            run.Frames(1);
            Assert.True(Field<SystemDateTimer>(Growth(1), "_gameTimer").IsPaused);
            Assert.Equal(share, Growth(0).GrowProgress.Value, 2);
            // About 0.745 of the growth is left, and 42 to 43 s remain at the buffed speed.
            Assert.InRange(Growth(0).RemainingTime.Value.TotalSeconds, 42, 43);
            Assert.True(Field<BuffPercentPresenter>(Find<PlantGrowProcessWindowPresenter>(), "_buffPercentPresenter").isActiveAndEnabled);

            Reopen(run, 24);
            // 24 s offline out of about 42.5 s remaining gives roughly 24 / 42.5 × 0.745 ≈ 0.42 of
            // extra progress, inside the 0.40 to 0.47 band.
            Assert.InRange(Growth(0).GrowProgress.Value, share + 0.40f, share + 0.47f);
            Assert.Equal(GameConstants.Plant.GrowthStates.Flowering, Growth(0).State.Value);
            // The paused plant gains nothing offline and stays at its quarter.
            Assert.True(((PlantGrowController)Growth(1)).IsPaused.Value);
            Assert.InRange(Growth(1).GrowProgress.Value, 0.24f, 0.27f);

            Reopen(run, 60);
            Assert.True(Planter(0).Controller.CanHarvest());
            // A restart with no time away keeps the ripe plant harvestable, while the paused plant
            // still is not.
            Reopen(run, 0);
            Assert.True(Planter(0).Controller.CanHarvest());
            Assert.Equal(GameConstants.Plant.GrowthStates.Ripe, Growth(0).State.Value);
            Assert.False(Planter(1).Controller.CanHarvest());
        }
    }
}
