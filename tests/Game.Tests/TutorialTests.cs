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
    private static T Find<T>() where T : Object => Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault();

    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    private static TutorialManager Manager => Game.Controller.Context.Evaluate<TutorialManager>(TutorialManager.kTutorialManagerKey);

    private static MentorPresenter Mentor => Find<MentorPresenter>();

    /// <summary>The mentor's text while he is shown, else null.</summary>
    private static string Said => Mentor != null && Mentor.isActiveAndEnabled ? Field<UILabelPresenter>(Mentor, "_mentorText").GetText() : null;

    /// <summary>Waits for the mentor of a scene that starts and returns what he says.</summary>
    private static string Await(GameRun run)
    {
        run.Until(() => Game.Running.Value && Said != null, "the mentor of a scene");
        return Said;
    }

    private static void Continue(GameRun run)
    {
        Click(Field<UIButtonPresenter>(Mentor, "_tapToContinue"));
        run.Frames(2);
    }

    private static bool Interactive(string id) => Game.Interaction.Items.First(i => i.Id == id).IsInteractive.Value;

    private static bool Pointing(string prefab) => Object.FindObjectsOfType(typeof(PointerPresenter)).Any(p => p.name.StartsWith(prefab));

    private static void Tap(GameRun run, string building)
    {
        Vector2 at = Camera.main.WorldToScreenPoint(ViewController.Instance.CityPresenter.GetBuildingForID(building).transform.position + new Vector3(0, 2, 3));
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        run.Frames(1);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
        run.Frames(1);
        Thread.Sleep(250);
        run.Frames(1);
    }

    /// <summary>A saved game whose tutorial has passed these scenes and skipped these blocks, loaded again.</summary>
    private static void Resume(GameRun run, string[] passed, params string[] skipped)
    {
        run.Until(() => Game.Controller.IsTutorialStarted, "the first scene");
        Manager.PassedScenes.AddRange(passed);
        Manager.GetState().SkipedBlocks.AddRange(skipped);
        Game.SaveState();
        run.Restart();
    }

    [Fact]
    public void TheFirstSceneOfANewGameGuidesIntoTheGrowHouseAndOncePassedIsNotReplayedAfterALoad()
    {
        using (var run = new GameRun(false, true))
        {
            var started = new Posted<TutorialStartMessage>();
            Assert.Equal("Welcome to the city! Tap your grow house to go inside.", Await(run));
            Assert.Equal("intro", started.All.Single().FirstBlockId);
            Assert.True(Interactive("growhouse_1"));
            Assert.False(Interactive("sellhouse_1"));

            Continue(run);
            Assert.True(Pointing("ArrowPointerTutorial"));
            Tap(run, "growhouse_1");
            run.Seconds(1);
            Tap(run, "growhouse_1");
            run.Seconds(1);
            Assert.Equal(LocationStates.Interrior, Game.Controller.City.Look.Value);
            Assert.False(Pointing("ArrowPointerTutorial"));
            Assert.Equal("Tap an empty planter to plant your first seeds.", Said);

            Continue(run);
            Assert.Contains("intro_enter_growhouse", Manager.PassedScenes);
            Assert.Equal("You can't do it all alone. Hire someone to help.", Await(run));

            Game.SaveState();
            run.Restart();
            Assert.Equal("You can't do it all alone. Hire someone to help.", Await(run));
            Assert.Single(started.All);
        }
    }

    [Fact]
    public void ASkipConfirmedInItsAlertEndsTheWholeBlockAndTheNextBlockGoesOn()
    {
        using (var run = new GameRun(tutorial: true))
        {
            var skipped = new Posted<TutorialSkipedMessage>();
            Await(run);
            var menu = Find<TutorialMenuPresenter>();
            Assert.True(menu.isActiveAndEnabled);
            Assert.False(Field<UIButtonPresenter>(menu, "_skipAllButton").gameObject.activeSelf);

            Click(Field<UIButtonPresenter>(menu, "_skipBlockButton"));
            Assert.Equal("Are you sure you want to skip the tutorial?", Find<AlertWindowPresenter>().Message);
            Find<AlertWindowPresenter>().OnButton1Clicked();
            run.Frames(2);
            Assert.True(Game.Controller.IsTutorialStarted);
            Assert.Empty(skipped.All);

            Click(Field<UIButtonPresenter>(menu, "_skipBlockButton"));
            Find<AlertWindowPresenter>().OnButton2Clicked();
            Assert.Equal("intro_enter_growhouse", skipped.All.Single().SceneId);
            Assert.Contains("intro", Manager.GetState().SkipedBlocks);
            Assert.False(Game.Controller.IsTutorialStarted);
            Assert.Null(Said);
            Assert.False(menu.isActiveAndEnabled);
            Assert.True(Interactive("sellhouse_1"));

            Assert.Equal("You can't do it all alone. Hire someone to help.", Await(run));
        }
    }

    [Fact]
    public void AStartRuleThatDoesNotHoldKeepsItsSceneWaitingAndTheHiresSceneWaitsForHisPost()
    {
        using (var run = new GameRun(tutorial: true))
        {
            Resume(run, new[] { "intro_enter_growhouse", "staff_hire" });
            var finished = new Posted<TutorialBlockFinishMessage>();
            run.Seconds(3);
            Assert.False(Game.Controller.IsTutorialStarted);
            Assert.Null(Said);

            Game.Controller.User.Wallet.Add(1000);
            Game.Controller.User.Employees.HireEmployee("employee_3");
            Assert.Equal("Drag your new employee into the grow house.", Await(run));
            Continue(run);
            Assert.True(Pointing("FingerPointerOneClick"));
            Assert.True(Interactive("employee_3"));

            var growhouse = Game.Controller.City.GetBuilding("growhouse_1");
            growhouse.AddEmployee(Game.Controller.User.Employees.GetEmployee("employee_3"));
            run.Frames(2);
            Assert.False(Pointing("FingerPointerOneClick"));
            Assert.Equal("Well done! Your staff works for you now.", Said);
            Continue(run);
            Assert.Equal("staff", finished.All.Single().Id);
            Assert.False(Game.Controller.IsTutorialStarted);
        }
    }

    [Fact]
    public void ThePersistentTaskRaisesTheMeetingTriggerBetweenScenesUntilTheMeetingSceneIsPassed()
    {
        using (var run = new GameRun(tutorial: true))
        {
            Resume(run, new[] { "intro_enter_growhouse" }, "staff");
            var finished = new Posted<TutorialFinishMessage>();
            run.Seconds(1);
            Assert.False(Game.Controller.IsTutorialStarted);

            Game.Controller.Recon.IsMeetCopsGangs.Set(true);
            Assert.Equal("Your crew ran into trouble! Tap the alert to help them.", Await(run));
            Assert.DoesNotContain("recon_meeting_trigger", Manager.GetState().PassedPersistantTasks);

            Continue(run);
            Assert.Contains("recon_meeting", Manager.PassedScenes);
            Assert.Contains("recon_meeting_trigger", Manager.GetState().PassedPersistantTasks);
            Assert.Empty(finished.All);
        }
    }

    [Fact]
    public void TheWatchButtonOpensTheVideoHidesDuringScenesAndGoesOnceItsCountersRunOut()
    {
        using (var run = new GameRun(tutorial: true))
        {
            var button = Field<UIButtonPresenter>(Game.Controller.TutorialPanelController, "_watchTutorialButton");
            run.Until(() => Game.Controller.IsTutorialStarted, "the first scene");
            Assert.False(button.gameObject.activeSelf);
            Resume(run, new[] { "intro_enter_growhouse" }, "staff");
            button = Field<UIButtonPresenter>(Game.Controller.TutorialPanelController, "_watchTutorialButton");
            Assert.True(button.gameObject.activeSelf);

            var watched = new Posted<TutorialWatchMessage>();
            Click(button);
            Assert.Single(watched.All);
            Assert.Equal(GameConstants.UI.GreetingWindow.WatchTutorialURL, EngineLoop.OpenedUrls.Last());

            Game.Controller.User.Wallet.Add(1000);
            Game.Controller.User.Employees.HireEmployee("employee_3");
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
            Assert.False(WindowsPool.Instance.IsInputEnabled);

            run.Frames(1);
            Click(greeting.BtnWatchTutor);
            Assert.True(WindowsPool.Instance.IsInputEnabled);
            Assert.Equal((0, 1), (ok, watch));
        }
    }
}
