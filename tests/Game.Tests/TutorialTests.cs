/*
 * Plays the game's tutorial through the same input a player gives: touches at screen points
 * projected from world positions, clicks on button presenters, and waits on the engine loop until
 * a mentor line, window or camera state appears. Helpers find presenters in the loaded scene and
 * reach their private fields by name. Most polling loops carry a capped counter with an assertion,
 * so a stalled step fails with a label instead of running on. The tests check scene text and
 * order, state kept across a save and restart, skipping a block through its alert, the
 * watch-tutorial button's lifetime, and the greeting window's input lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Messaging;
using TutorialSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class TutorialTests
{
    /// <summary>
    /// Returns the first loaded object of type T, or null when there is none; with several
    /// instances the pick follows FindObjectsOfType's order, so it suits types that have one
    /// instance.
    /// </summary>
    private static T Find<T>() where T : Object => Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault();

    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    /// <summary>
    /// Evaluated on every read, so after run.Restart it yields the reloaded game's manager rather
    /// than one held from before.
    /// </summary>
    private static TutorialManager Manager => Game.Controller.Context.Evaluate<TutorialManager>(TutorialManager.kTutorialManagerKey);

    private static MentorPresenter Mentor => Find<MentorPresenter>();

    /// <summary>The mentor's text while he is shown, else null.</summary>
    private static string Said => Mentor != null && Mentor.isActiveAndEnabled ? Field<UILabelPresenter>(Mentor, "_mentorText").GetText() : null;

    /// <summary>Waits for the mentor of a scene that starts and returns what he says.</summary>
    private static string Await(GameRun run)
    {
        // Requires the game to be running as well as a visible mentor, so a mentor left over from
        // before a restart cannot end the wait early.
        run.Until(() => Game.Running.Value && Said != null, "the mentor of a scene");
        return Said;
    }

    private static void Continue(GameRun run)
    {
        // The two frames let the tap's effect show before the caller reads Said or the scene
        // state.
        Click(Field<UIButtonPresenter>(Mentor, "_tapToContinue"));
        run.Frames(2);
    }

    /// <summary>
    /// First throws when no item has the id, so a wrong id fails the test instead of reading as
    /// false.
    /// </summary>
    private static bool Interactive(string id) => Game.Interaction.Items.First(i => i.Id == id).IsInteractive.Value;

    /// <summary>
    /// Matches by name prefix because instantiated prefabs carry their prefab name plus a suffix
    /// such as "(Clone)".
    /// </summary>
    private static bool Pointing(string prefab) => Object.FindObjectsOfType(typeof(PointerPresenter)).Any(p => p.name.StartsWith(prefab));

    private static Vector2 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    private static void Touch(GameRun run, TouchPhase phase, Vector2 at, int frames = 1)
    {
        // One touch state per frame, so a hold or drag lasts as many frames as it is repeated.
        for (int i = 0; i < frames; i++)
        {
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = at });
            run.Frames(1);
        }
    }

    private static void Tap(GameRun run, Vector3 world)
    {
        Touch(run, TouchPhase.Began, OnScreen(world));
        Touch(run, TouchPhase.Ended, OnScreen(world));
        Thread.Sleep(250);
        run.Frames(1);
    }

    /// <summary>Waits for the human to be on the screen and taps him until his card opens.</summary>
    private static void TapHuman(GameRun run, HumanPresenter human)
    {
        // Stops only when the character card is open and bound to this human's controller; a card
        // open for someone else keeps the loop tapping. At most 60 tries, half a second apart.
        for (int i = 0; Find<CharacterInfoWindowPresenter>()?.isActiveAndEnabled != true || Field<IHuman>(Find<CharacterInfoWindowPresenter>(), "_human") != human.Controller; i++)
        {
            Assert.True(i < 60, human.Name + "'s card");
            Vector2 at = OnScreen(human.transform.position + Vector3.up);
            // Taps just above the human only while that point lies inside the screen rectangle;
            // otherwise it waits for him to walk into view.
            if (human.isActiveAndEnabled && new Rect(0, 0, Screen.width, Screen.height).Contains(at))
            {
                Tap(run, human.transform.position + Vector3.up);
            }
            run.Seconds(0.5f);
        }
    }

    private static void EnterGrowHouse(GameRun run)
    {
        // Two taps a second apart at a point offset by (0, 2, 3) from the building.
        for (int i = 0; i < 2; i++)
        {
            Tap(run, House.transform.position + new Vector3(0, 2, 3));
            run.Seconds(1);
        }
    }

    private static BuildingPresenter House => ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1");

    private static PlanterPresenter Planter(int i) => House.GetComponentInChildren<GrowHouseBehaviourPresenter>(true).Planters[i];

    /// <summary>A tap on the empty planter, the Kush slot of its picker, its use button; again while an ad closes the picker.</summary>
    private static void Plant(GameRun run, int planter)
    {
        // Up to three attempts: each taps the planter, selects the Kush button and, if the picker
        // is still open after that, presses use and returns; a picker that closed on selection
        // leads to another tap.
        for (int i = 0; ; i++)
        {
            Assert.True(i < 3, "the picker open after a selection");
            Tap(run, Planter(planter).transform.position + Vector3.up * 0.5f);
            var picker = Find<ProductSelectWindowPresenter>();
            Field<List<PlantsBtnPresenter>>(picker, "_productBtns").First(s => s.PlantStrain?.StrainName == "Kush").OnSelect(null);
            if (WindowsPool.Instance.ContainsActiveWidnow(WindowType.ProductSelectWindow))
            {
                Click(Field<UIButtonPresenter>(picker.UsePanelPresenter, "_button"));
                run.Frames(2);
                return;
            }
        }
    }

    private static UnityEngine.UI.Button HarvestButton(int planter)
    {
        // Null while the harvest button's object is inactive in the hierarchy, which lets a caller
        // poll it as the ripeness signal.
        GameObject shown = Field<GameObject>(Field<object>(Planter(planter), "_harvestButton"), "_button");
        return shown != null && shown.activeInHierarchy ? shown.GetComponent<UnityEngine.UI.Button>() : null;
    }

    private static void Click<T>(string button) where T : Object => Click(Field<UIButtonPresenter>(Find<T>(), button));

    /// <summary>
    /// A long press on the walking human, pressed again until it catches him, held while the camera zooms out, then held
    /// over the grow house until the camera is inside, and released.
    /// </summary>
    private static void DragIntoGrowHouse(GameRun run, HumanPresenter human)
    {
        // Each try presses, waits 1100 ms of wall-clock time, then holds for 10 frames; if the
        // drag manager has not picked this human up, the finger is lifted and pressed again, at
        // most five times.
        for (int i = 0; ; i++)
        {
            Assert.True(i < 5, "the drag");
            Vector2 at = OnScreen(human.transform.position);
            Touch(run, TouchPhase.Began, at);
            Thread.Sleep(1100);
            Touch(run, TouchPhase.Stationary, at, 10);
            if (DragAndDropManager.Instance.CurrentDragObject == human.DragController)
            {
                break;
            }
            Touch(run, TouchPhase.Ended, at);
        }
        // Holds the finger over a point three units behind the house, one frame at a time, until
        // the city's current interior is the house, capped at 100 frames; the release then happens
        // at that same point.
        for (int i = 0; Game.Controller.City.CurrentInterrior.Value != House.Controller; i++)
        {
            Assert.True(i < 100, "the grow house's inside");
            Touch(run, TouchPhase.Moved, OnScreen(House.transform.position + new Vector3(0, 0, 3)));
        }
        Touch(run, TouchPhase.Ended, OnScreen(House.transform.position + new Vector3(0, 0, 3)));
        run.Seconds(1);
    }

    /// <summary>A saved game whose tutorial has passed these scenes and skipped these blocks, loaded again.</summary>
    private static void Resume(GameRun run, string[] passed, params string[] skipped)
    {
        // Waits for the first scene so the manager's state exists before it is edited; saving and
        // restarting then makes the loaded game start from these lists.
        run.Until(() => Game.Controller.IsTutorialStarted, "the first scene");
        Manager.PassedScenes.AddRange(passed);
        Manager.GetState().SkipedBlocks.AddRange(skipped);
        Game.SaveState();
        run.Restart();
    }

    /// <summary>
    /// The one concession: a crew member meets cops or gangs only once his recon has run the meeting cooldown of real
    /// time, so that wall-clock span is set to none; the meeting itself comes as the recon's draws bring it.
    /// </summary>
    [Fact]
    public void ANewPlayerPlaysEverySceneThroughByHisOwnTapsAndDragAndTheTutorialFinishesWithoutReplayingAfterALoad()
    {
        using (var run = new GameRun(tutorial: true))
        {
            // Created before the save and restart so they see both sessions; started must end with
            // exactly one entry, showing the load did not begin the tutorial again.
            var started = new Posted<TutorialStartMessage>();
            var finished = new Posted<TutorialFinishMessage>();
            Assert.Equal("Welcome to the city! Tap your grow house to go inside.", Await(run));
            // The sell house stays inert while the intro runs; the skip test shows it becomes
            // interactive once the block ends.
            Assert.False(Interactive("sellhouse_1"));
            Continue(run);
            Assert.True(Pointing("ArrowPointerTutorial"));
            EnterGrowHouse(run);
            Assert.False(Pointing("ArrowPointerTutorial"));
            Assert.Equal("Tap an empty planter to plant your first seeds.", Said);
            Continue(run);

            // Saving mid-block and loading leaves no mentor a second later, and the only start
            // message is still the one from block "intro".
            Game.SaveState();
            run.Restart();
            run.Seconds(1);
            Assert.Null(Said);
            Assert.Equal("intro", started.All.Single().FirstBlockId);

            EnterGrowHouse(run);
            Plant(run, 0);
            Assert.Equal("Your plants are growing. Once they are ripe, tap them to harvest.", Said);
            Continue(run);
            Plant(run, 1);
            // Steps the engine loop one second at a time, at most 100 steps, until planter 1's
            // harvest button shows; planter 0, planted first, is harvested then too.
            for (int i = 0; HarvestButton(1) == null; i++)
            {
                Assert.True(i < 100, "ripe plants");
                EngineLoop.Run(1, 1f);
            }
            HarvestButton(0).onClick.Invoke();
            HarvestButton(1).onClick.Invoke();
            Assert.Equal("You can't do it all alone. Hire someone to help.", Await(run));
            Continue(run);

            Click(Field<UIButtonPresenter>(Game.Controller.InGameHUDController, "_backButton"));
            run.Seconds(2);
            HumanPresenter crew = Game.Controller.User.Humans.GetHuman("employee_3").GetPresenter();
            TapHuman(run, crew);
            Click<CharacterInfoWindowPresenter>("_hireButton");
            // Hiring costs 290 of the 350 the run starts with, leaving 60.
            Assert.Equal(350f - 290, Game.Controller.User.Wallet.Currency.Value);
            Assert.Equal("Drag your new employee into the grow house.", Await(run));
            Continue(run);
            Assert.True(Pointing("FingerPointerOneClick"));
            DragIntoGrowHouse(run, crew);
            Assert.Equal("Well done! Your staff works for you now.", Said);
            Continue(run);

            TapHuman(run, crew);
            Click<CharacterInfoWindowPresenter>("_reconButton");
            run.Frames(1);
            Click<ReconSelectionWindowPresenter>("_intimidateButton");
            // Cleared only after the recon has started; the loop then steps up to 3000 one-second
            // frames until a mentor line appears.
            Game.Controller.StaticData.Recon.IntimidateCooldownTimeForMeeting = 0;
            for (int i = 0; Said == null; i++)
            {
                Assert.True(i < 3000, "a meeting on the recon");
                EngineLoop.Run(1, 1f);
            }
            Assert.Equal("Your crew ran into trouble! Tap the alert to help them.", Said);
            // The trigger counts as passed, and the finish message is posted, only once the player
            // continues past the meeting line.
            Assert.DoesNotContain("recon_meeting_trigger", Manager.GetState().PassedPersistantTasks);
            Assert.Empty(finished.All);
            Continue(run);
            Assert.Contains("recon_meeting_trigger", Manager.GetState().PassedPersistantTasks);
            // The passed scenes must appear exactly in play order; any extra, missing or reordered
            // scene fails.
            Assert.Equal(new[] { "intro_enter_growhouse", "intro_first_harvest", "staff_hire", "staff_assign", "recon_meeting" }, Manager.PassedScenes);
            Assert.Single(finished.All);
            Assert.Single(started.All);
        }
    }

    [Fact]
    public void ASkipConfirmedInItsAlertEndsTheWholeBlockAndGivesTheGameBack()
    {
        using (var run = new GameRun(tutorial: true))
        {
            var skipped = new Posted<TutorialSkipedMessage>();
            Await(run);
            var menu = Find<TutorialMenuPresenter>();
            Assert.True(menu.isActiveAndEnabled);
            // Only the block skip is offered here; the skip-all button stays hidden.
            Assert.False(Field<UIButtonPresenter>(menu, "_skipAllButton").gameObject.activeSelf);

            Click(Field<UIButtonPresenter>(menu, "_skipBlockButton"));
            Assert.Equal("Are you sure you want to skip the tutorial?", Find<AlertWindowPresenter>().Message);
            // Button 1 declines: the tutorial keeps running and no skip message is posted.
            Find<AlertWindowPresenter>().OnButton1Clicked();
            run.Frames(2);
            Assert.True(Game.Controller.IsTutorialStarted);
            Assert.Empty(skipped.All);

            Click(Field<UIButtonPresenter>(menu, "_skipBlockButton"));
            // Button 2 confirms: the message names the scene that was showing, the block "intro"
            // is recorded as skipped, and both of its scenes count as passed.
            Find<AlertWindowPresenter>().OnButton2Clicked();
            Assert.Equal("intro_enter_growhouse", skipped.All.Single().SceneId);
            Assert.Contains("intro", Manager.GetState().SkipedBlocks);
            Assert.False(Game.Controller.IsTutorialStarted);
            Assert.Null(Said);
            Assert.False(menu.isActiveAndEnabled);
            Assert.True(Interactive("sellhouse_1"));
            Assert.Contains("intro_enter_growhouse", Manager.PassedScenes);
            Assert.Contains("intro_first_harvest", Manager.PassedScenes);
        }
    }

    [Fact]
    public void TheWatchButtonOpensTheVideoHidesDuringScenesAndGoesOnceItsCountersRunOut()
    {
        using (var run = new GameRun(tutorial: true))
        {
            var button = Field<UIButtonPresenter>(Game.Controller.TutorialPanelController, "_watchTutorialButton");
            // The button is hidden while the first scene runs.
            run.Until(() => Game.Controller.IsTutorialStarted, "the first scene");
            Assert.False(button.gameObject.activeSelf);
            // Resuming with the first scene passed and the staff block skipped; the restart
            // rebuilds the panel, so the button is fetched again.
            Resume(run, new[] { "intro_enter_growhouse" }, "staff");
            button = Field<UIButtonPresenter>(Game.Controller.TutorialPanelController, "_watchTutorialButton");
            Assert.True(button.gameObject.activeSelf);

            var watched = new Posted<TutorialWatchMessage>();
            Click(button);
            Assert.Single(watched.All);
            Assert.Equal(GameConstants.UI.GreetingWindow.WatchTutorialURL, EngineLoop.OpenedUrls.Last());

            Game.Controller.User.Wallet.Add(1000);
            Game.Controller.User.Employees.HireEmployee("employee_3");
            // Two grows and a trade posted with false leave the button shown, and so does the
            // first trade posted with true; it hides only on the second true trade, so these
            // counters, not the hire, decide when it goes.
            Messaging.GlobalMessageBus.Post(this, new StartGrowStrainMessage("Kush"));
            Messaging.GlobalMessageBus.Post(this, new StartGrowStrainMessage("Kush"));
            Messaging.GlobalMessageBus.Post(this, new PlantTradeMessage(false));
            Messaging.GlobalMessageBus.Post(this, new PlantTradeMessage(true));
            Assert.True(button.gameObject.activeSelf);
            Messaging.GlobalMessageBus.Post(this, new PlantTradeMessage(true));
            Assert.False(button.gameObject.activeSelf);
        }
    }

    /// <summary>Nothing in the game shows the greeting (its entry point is missing): the controller is driven as a caller would.</summary>
    [Fact]
    public void TheGreetingHoldsTheWindowsInputUntilAButtonRunsItsCallback()
    {
        using (var run = new GameRun())
        {
            int ok = 0, watch = 0;
            new GreetingWindowController(WindowsPool.Instance).ShowGreeting("Hi", "Welcome", () => ok++, () => watch++);
            var greeting = Find<GreetingWindowPresenter>();
            Assert.Equal("Welcome", greeting.Message);
            // Showing the greeting disables the pool's input; after one frame, the watch button
            // restores it and runs only the watch callback, giving (0, 1).
            Assert.False(WindowsPool.Instance.IsInputEnabled);

            run.Frames(1);
            Click(greeting.BtnWatchTutor);
            Assert.True(WindowsPool.Instance.IsInputEnabled);
            Assert.Equal((0, 1), (ok, watch));
        }
    }
}
