/*
 * Tests for sending a hired crew member on recon. Each test starts at the character card and the
 * selection window, then runs the game to check events, loot, pauses, cop and gang meetings, jail,
 * hospital and a fight left unfinished in a save. Every test runs inside its own GameRun. It
 * drives the UI by invoking button handlers found through their private field names, then asserts
 * on the models behind them. The helpers chain together: Hire returns the human, Send taps them
 * and clicks the recon and kind buttons to return their CrewReconBehaviour, and Meeting builds on
 * Send. The recon static data is changed in place, and Fast shortens the timers, so later steps of
 * the same test see those changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Messaging;
using GameRolesBehaviourSystem;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ReconEndingState = GameRolesBehaviourSystem.CrewReconBehaviour.ReconEndingState;
using States = GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates;
using static Fields;

public class ReconTests
{
    /// <summary>
    /// Hire uses this id by default, and the window-stepping test expects it to alternate with
    /// "employee_4".
    /// </summary>
    private const string Crew = "employee_3";

    [Fact]
    public void TheCharacterCardSendsCrewOnRecon()
    {
        using (var run = new GameRun())
        {
            // Started counts every ReconStartedMessage posted on the global bus, so one send
            // should raise the count to exactly 1.
            var started = new Started();
            Messaging.GlobalMessageBus.Subscribe(started);
            // employee_4 is not hired yet, and the card shown for them must not offer the recon
            // button.
            Tap(run, Human("employee_4"));
            Assert.False(Button<CharacterInfoWindowPresenter>("_reconButton").gameObject.activeSelf);

            IHuman human = Hire();
            Tap(run, human);
            // The card's sibling index is read first, so the selection window can be checked to
            // sit directly above it at index + 1.
            int card = Pool.GetWindowControllerByType(WindowType.CharacterInfoWindow).CurrentSiblingIndex;
            Click<CharacterInfoWindowPresenter>("_reconButton");
            run.Frames(1);
            Assert.Equal(card + 1, Pool.GetWindowControllerByType(WindowType.ReconSelectionWindow).CurrentSiblingIndex);
            Click<ReconSelectionWindowPresenter>("_intimidateButton");

            // After the kind is picked, no window stays open except the debug overlay, which
            // Opened leaves out.
            Assert.Empty(Opened);
            Assert.Equal(HumanCharacteristic.Post.Recon, human.Post.Value);
            Assert.Equal(ReconTypes.Intimidate, Recon(human).Type);
            Assert.Contains(human, Employees.Reconers);
            Assert.Equal(1, started.Count);
            // The position is sampled before three seconds of play, so the test proves the reconer
            // starts walking away.
            Vector3 start = human.Position.Value;
            run.Seconds(3);
            Assert.NotEqual(start, human.Position.Value);
        }
    }

    [Fact]
    public void EventsAndLootAreDrawnFromTheTablesWhileMeetingsCoolDown()
    {
        using (var run = new GameRun())
        {
            // Fast returns the shared recon data, so the assertions below read the same tables the
            // game draws from.
            ReconStaticData data = Fast();
            CrewReconBehaviour recon = Send(run, Hire(), "_exploringButton");
            // Waits for more than 10 journal records, which gives enough draws to exercise both
            // the money and item branches.
            run.Until(() => recon.Journal.GetRecordsCount() > 10, "10 events", 300);

            // Skip(1) leaves out the first journal record, so only drawn events are matched
            // against ExploringEventsProbsWithCooldown.
            var events = recon.Journal.Entities.Skip(1).Select(e => e.Event).ToList();
            Assert.All(events, e => Assert.Contains(e.Type, data.ExploringEventsProbsWithCooldown.Select(p => p.Type)));
            var range = data.SoftCurencyDropRange.Items[0];
            var money = events.Where(e => e.Type == ReconEventTypes.GetSoftCurrency).ToList();
            // Amounts fall in [Min, Max), so the inclusive check runs to Max - 1. For example, Min
            // 10 and Max 20 allow 10 to 19.
            Assert.All(money, e => Assert.InRange(e.Amount, range.Min, range.Max - 1));
            // The bag's soft currency must equal the sum of the money events, so nothing else adds
            // to it during the recon.
            Assert.Equal(money.Sum(e => e.Amount), recon.Bag.SoftCurrency.Value);
            var seeds = data.SeedDropRange.Seeds[0];
            foreach (var e in events.Where(e => e.Type == ReconEventTypes.GetItem))
            {
                if (e.ItemType == FindingItemTypes.UnlockedSeeds)
                {
                    // A seed found on recon must be of a strain that unlocks at level 2 or lower.
                    Assert.True(Game.Controller.User.Planting.Strains.Single(s => s.StrainName == e.ItemId).UnlockLevel <= 2);
                    Assert.InRange(e.Amount, seeds.Min, seeds.Max - 1);
                }
                else
                {
                    Assert.Contains(e.ItemType, new[] { FindingItemTypes.InterriorItem, FindingItemTypes.ItemInHand, FindingItemTypes.Outfit });
                }
            }
        }
    }

    [Fact]
    public void AFullBagDropsTheItemAndSaysSo()
    {
        using (var run = new GameRun())
        {
            ReconStaticData data = Fast();
            // Eleven entries of 1 make the bag hold a single item whichever entry applies.
            data.InventoryCapacityData = Enumerable.Repeat(1, 11).ToList();
            // Only GetItem is left in the cooldown table, so every draw tries to add an item to
            // the bag.
            data.ExploringEventsProbsWithCooldown.RemoveAll(p => p.Type != ReconEventTypes.GetItem);
            // The recon controller is re-initialised from its own state after the table change and
            // before the crew member is sent.
            Game.Controller.Recon.Init(Game.Controller.Recon.GetState());
            CrewReconBehaviour recon = Send(run, Hire(), "_exploringButton");
            run.Until(() => recon.Journal.GetRecordsCount() > 3, "3 events", 100);

            Assert.True(recon.Bag.IsFull);
            // Only the first draw is journaled as GetItem, and the latest record carries one of
            // the inventory-full phrases.
            Assert.Equal(1, recon.Journal.Entities.Count(e => e.Event.Type == ReconEventTypes.GetItem));
            Assert.Contains(recon.Journal.Entities.Last().Event.Info, data.InfoData.InventoryFullInfos);
        }
    }

    [Fact]
    public void EndingEarlyBringsTheCrewHomeWhereTheLootIsCollected()
    {
        using (var run = new GameRun())
        {
            Fast();
            IHuman human = Hire();
            CrewReconBehaviour recon = Send(run, human, "_exploringButton");
            // Waits until the bag holds both an item and money, so the collection below has both
            // kinds of loot to move.
            run.Until(() => recon.Bag.Count > 0 && recon.Bag.SoftCurrency.Value > 0, "loot", 300);
            Tap(run, human);
            Click<ReconWindowPresenter>("_endReconButton");
            // The first end press only moves to Returning and hides the end button. The back
            // button then restores RegularRecon, and the second end press is the one followed
            // through.
            Assert.Equal(States.Returning, recon.TheState.Value);
            Assert.False(Button<ReconWindowPresenter>("_endReconButton").gameObject.activeSelf);
            Click<ReconWindowPresenter>("_backToReconButton");
            Assert.Equal(States.RegularRecon, recon.TheState.Value);
            Click<ReconWindowPresenter>("_endReconButton");
            run.Until(() => recon.TheState.Value == States.Returned, "the return", 300);
            Assert.Equal(ReconEndingState.Success, recon.EndReconState.Value);
            // Finishing a recon for the first time sets this flag on the recon controller.
            Assert.True(Game.Controller.Recon.WasFirstTimeFinishRecon.Value);
            // Windows are hidden so the HUD's check mark can be seen. The alert button then
            // reopens the recon window for this human after 0.6 s.
            Pool.HideAllWindows();
            Assert.True(Field<Image>(Hud, "_reconAlertCheckMark").gameObject.activeSelf);
            Click<InGameHUDController>("_reconAlertButton");
            run.Seconds(0.6f);
            Assert.True(Object.FindObjectOfType<ReconWindowPresenter>().IsHumanEqual(human));

            // The expected totals are taken before collecting: wallet plus bag money, owned items
            // plus bag cells holding an item, and owned seeds plus bag seeds.
            var user = Game.Controller.User;
            var bag = recon.Bag.Items.EnumerateValues().ToList();
            float money = user.Wallet.Currency.Value + recon.Bag.SoftCurrency.Value;
            int items = Owned() + bag.Count(c => c.Item != null);
            int seeds = user.Planting.Seeds.Sum(s => s.Count.Value) + bag.Where(c => c.Seed != null).Sum(c => c.Seed.Count.Value);
            Click<ReconWindowPresenter>("_collectItemButton");

            Assert.Equal(money, user.Wallet.Currency.Value);
            Assert.Equal(items, Owned());
            Assert.Equal(seeds, user.Planting.Seeds.Sum(s => s.Count.Value));
            // Collecting ends the recon: the human is crew again, no reconers remain and no window
            // stays open.
            Assert.Equal(HumanCharacteristic.Post.Crew, human.Post.Value);
            Assert.Empty(Employees.Reconers);
            Assert.Empty(Opened);
        }
    }

    [Fact]
    public void TheReconWindowStepsThroughTheReconersAndOpensTheirCards()
    {
        using (var run = new GameRun())
        {
            Fast();
            IHuman first = Hire();
            CrewReconBehaviour recon = Send(run, first, "_exploringButton");
            // A second reconer is needed for the "1/2" counter and for the left and right buttons
            // to have someone to step to.
            Send(run, Hire("employee_4"), "_intimidateButton");
            run.Until(() => recon.Bag.Count > 0, "an item", 300);
            Tap(run, first);
            var window = Object.FindObjectOfType<ReconWindowPresenter>();
            Assert.True(Field<GameObject>(window, "_charSelectButtonPanel").activeSelf);
            Assert.Equal("1/2", Field<UILabelPresenter>(window, "_reconCharCounterLabel").GetText());
            // The history list shows one row per journal record.
            Assert.Equal(recon.Journal.GetRecordsCount(), Field<IList>(window, "_reconHistoryList").Count);

            // With two reconers each press alternates the shown human, so right, right, left, left
            // shows employee_4, Crew, employee_4, Crew.
            foreach (var (button, shown) in new[] { ("_rightCharSelectButton", "employee_4"), ("_rightCharSelectButton", Crew),
                ("_leftCharSelectButton", "employee_4"), ("_leftCharSelectButton", Crew) })
            {
                Click<ReconWindowPresenter>(button);
                Assert.True(window.IsHumanEqual(Human(shown)));
            }

            // A filled slot opens the item or seed card, and the human button opens the human's
            // card.
            var slot = Field<List<ReconInventorySlotPresenter>>(window, "_reconInventoryList").First(s => !s.IsSlotEmpty);
            slot.SlotButton.GetButton().onClick.Invoke();
            Assert.Contains(Pool.CurrentWindow.Value.Type, new[] { WindowType.ItemCardWindow, WindowType.SeedCardWindow });
            Click<ReconWindowPresenter>("_humanButton");
            Assert.Equal(WindowType.CardWindow, Pool.CurrentWindow.Value.Type);
        }
    }

    [Fact]
    public void ReconTimersStandStillWhileTheReconOrTheGameIsPaused()
    {
        using (var run = new GameRun())
        {
            Fast();
            CrewReconBehaviour recon = Send(run, Hire(), "_exploringButton");
            // After 1.5 s of recon, PauseRecon must freeze both the journal and the duration
            // across 500 ms of real time and 3 s of game time.
            run.Seconds(1.5f);
            Employees.PauseRecon();
            int events = recon.Journal.GetRecordsCount();
            long duration = recon.ReconDuration;
            Thread.Sleep(500);
            run.Seconds(3);
            Assert.Equal(events, recon.Journal.GetRecordsCount());
            Assert.Equal(duration, recon.ReconDuration);
            Employees.ResumeRecon();
            // 2,500,000 ticks of 100 ns each is 0.25 s, the drift allowed when the recon resumes.
            Assert.InRange(recon.ReconDuration - duration, -2500000, 2500000);
            run.Seconds(2);
            Assert.True(recon.Journal.GetRecordsCount() > events);

            duration = recon.ReconDuration;
            // An application pause of 500 ms real time must not add to the recon duration either,
            // within the same 0.25 s.
            EngineLoop.SendApplicationPause(true);
            Thread.Sleep(500);
            EngineLoop.SendApplicationPause(false);
            Assert.InRange(recon.ReconDuration - duration, -2500000, 2500000);

            Employees.PauseRecon();
            // Progress is the duration over ReconMaxDuration in ticks. For example, a 3600 s
            // maximum is 36,000,000,000 ticks, so 18,000,000,000 ticks of duration gives 0.5.
            Assert.Equal(recon.ReconDuration / (float)System.TimeSpan.FromSeconds(Game.Controller.StaticData.Recon.ReconMaxDuration).Ticks, recon.Progress);
        }
    }

    [Fact]
    public void RunningFromACopEscapesWhenTheChaseIsWon()
    {
        using (var run = new GameRun())
        {
            ReconStaticData data = Fast();
            // With outcome probability 100 the chase is always won. The 60 s decision time leaves
            // room to press run before the game decides on its own.
            data.MeetingPosOutcomeStats.ForEach(s => s.Probability = 100);
            data.Meeting.MeetingDecisionTime = 60;
            CrewReconBehaviour recon = Meeting(run, ReconEventTypes.MeetTheCop, Hire());
            // A meeting raises the cops-and-gangs flag and shows the HUD alert image.
            Assert.True(Game.Controller.Recon.IsMeetCopsGangs.Value);
            Assert.True(Field<Image>(Hud, "_alertImg").gameObject.activeSelf);
            Click<InGameHUDController>("_reconAlertButton");
            run.Seconds(2.1f);
            Assert.True(Object.FindObjectOfType<ReconWindowPresenter>().IsHumanEqual(recon.Controller));
            // During a meeting the run button shows and the end button is hidden.
            Assert.True(Button<ReconWindowPresenter>("_runButton").gameObject.activeSelf);
            Assert.False(Button<ReconWindowPresenter>("_endReconButton").gameObject.activeSelf);
            int money = recon.Bag.SoftCurrency.Value;

            Click<ReconWindowPresenter>("_runButton");
            Assert.Equal(States.Chase, recon.TheState.Value);
            Assert.Empty(Opened);
            // Once the chase ends, the journal holds the runaway and positive-outcome phrases. The
            // money is untouched, the human is still on recon and the flag is cleared.
            run.Until(() => recon.TheState.Value != States.Chase, "the end of the chase", 50);

            var phrases = recon.Journal.Entities.Select(e => e.Event.Info).ToList();
            Assert.Contains(Game.Controller.StaticData.Recon.InfoData.GetMeetCopInfo(MeetEventTypes.Runaway), phrases);
            Assert.Contains(Game.Controller.StaticData.Recon.InfoData.GetMeetCopInfo(MeetEventTypes.PositiveOutcome), phrases);
            Assert.Equal(money, recon.Bag.SoftCurrency.Value);
            Assert.Equal(HumanCharacteristic.Post.Recon, recon.Controller.Post.Value);
            Assert.False(Game.Controller.Recon.IsMeetCopsGangs.Value);
        }
    }

    [Fact]
    public void AFightIsWonOrLostAsTheOutcomeRollsAndALostOneEndsInJail()
    {
        using (var run = new GameRun())
        {
            Fast();
            // The probability cheat is on and no choice is made, so the meeting moves into Fight
            // once the 1 s decision time from Fast runs out.
            Game.Controller.Recon.IsCheatReconProbability.Set(true);
            CrewReconBehaviour recon = Meeting(run, ReconEventTypes.MeetTheCop, Hire());
            Tap(run, recon.Controller);
            run.Until(() => recon.TheState.Value == States.Fight, "the fight", 30);
            // A press on run during a fight must leave the state at Fight.
            Click<ReconWindowPresenter>("_runButton");
            Assert.Equal(States.Fight, recon.TheState.Value);
            run.Until(() => recon.TheState.Value != States.Fight, "the end of the fight", 30);
            Assert.Equal(Game.Controller.StaticData.Recon.InfoData.GetMeetCopInfo(MeetEventTypes.PositiveOutcome), recon.Journal.Entities.Last().Event.Info);

            Game.Controller.Recon.IsCheatReconProbability.Set(false);
            // The cheat is turned off and every outcome probability is set to 0. The table still
            // holds only MeetTheCop, so the next meeting is lost and leads to PreJail.
            Game.Controller.StaticData.Recon.MeetingPosOutcomeStats.ForEach(s => s.Probability = 0);
            run.Until(() => recon.TheState.Value == States.PreJail, "jail after a lost fight", 300);
            // A lost fight empties the bag of money and items and moves the human to the jail_1
            // building.
            Assert.Equal(0, recon.Bag.SoftCurrency.Value);
            Assert.Equal(0, recon.Bag.Count);
            Assert.Equal(Game.Controller.City.GetBuilding("jail_1").GetPresenter().transform.position, recon.Controller.Position.Value);
        }
    }

    [Fact]
    public void ALostMeetingWithACopEndsInJailAndPayingTheBailReleases()
    {
        using (var run = new GameRun())
        {
            // Fast returns the data, so zeroing the outcome probabilities chains onto it.
            Fast().MeetingPosOutcomeStats.ForEach(s => s.Probability = 0);
            CrewReconBehaviour recon = Meeting(run, ReconEventTypes.MeetTheCop, Hire());
            run.Until(() => recon.TheState.Value == States.PreJail, "jail after a lost fight", 50);
            IHuman human = recon.Controller;
            Tap(run, human);
            // In PreJail only the jail button applies, and the hospital button stays hidden.
            Assert.False(Button<ReconWindowPresenter>("_toHospitalButton").gameObject.activeSelf);
            Click<ReconWindowPresenter>("_toJailButton");

            Assert.Equal(HumanCharacteristic.Post.Prisoner, human.Post.Value);
            Assert.Equal(ReconEndingState.InJail, recon.EndReconState.Value);
            Assert.DoesNotContain(human, Employees.Reconers);
            // Going to jail opens the jail/hospital info window and nothing else.
            Assert.Equal(new[] { WindowType.JailHospitalInfoWindow }, Opened.Select(w => w.Type));
            Pool.HideAllWindows();
            Game.Controller.Select(Game.Controller.City.GetBuilding("jail_1"));
            var window = Object.FindObjectOfType<JailHospitalInfoWindowPresenter>();
            Assert.Equal(human, window.JailHospitalPresenters.Single().Human);
            Assert.Equal("1/1", Field<Text>(window, "_employeesCount").text);
            run.Frames(1);

            // Bail shows as 100. TrySubtract(balance - 99) leaves exactly 99, so 1500 would lose
            // 1401.
            Assert.Equal("100", Field<Text>(Object.FindObjectOfType<JailHospitalInfoPresenter>(), "_priceText").text);
            var wallet = Game.Controller.User.Wallet;
            wallet.TrySubtract(wallet.Currency.Value - 99);
            // Paying out with 99 raises the not-enough-money alert, keeps the prisoner in jail and
            // leaves the wallet at 99.
            ClickRow("_payOutBtn");
            Assert.Equal("Not enough money!", Object.FindObjectOfType<AlertWindowPresenter>().Message);
            Assert.Equal(HumanCharacteristic.Post.Prisoner, human.Post.Value);
            Assert.Equal(99f, wallet.Currency.Value);

            // One more coin makes exactly 100. Selecting the row opens the pay panel at "$100",
            // and paying frees the human and empties the wallet.
            wallet.Add(1);
            ClickRow("_buttonSelect");
            Assert.Equal("$100", Field<Text>(Object.FindObjectOfType<PayPanelPresenter>(), "_priceText").text);
            Click<PayPanelPresenter>("_button");
            Assert.Equal(HumanCharacteristic.Post.Crew, human.Post.Value);
            Assert.Equal(0f, wallet.Currency.Value);
            Assert.Empty(window.JailHospitalPresenters);
        }
    }

    [Fact]
    public void ALostMeetingWithAGangEndsInHospitalUntilTheStayIsOver()
    {
        using (var run = new GameRun())
        {
            ReconStaticData data = Fast();
            data.MeetingPosOutcomeStats.ForEach(s => s.Probability = 0);
            // The exit time is set to 1 and the meeting cooldown to -1 before the meeting is
            // reached.
            data.JailExitTime = 1;
            data.ExploringCooldownTimeForMeeting = -1;
            CrewReconBehaviour recon = Meeting(run, ReconEventTypes.MeetTheGang, Hire());
            Assert.Equal(ReconEventTypes.MeetTheGang, recon.Journal.Entities.Last().Event.Type);
            run.Until(() => recon.TheState.Value == States.PreHospital, "hospital after a lost fight", 50);
            // The 1100 ms real-time sleep lies between reaching PreHospital and admission, longer
            // than the JailExitTime of 1 set above.
            Thread.Sleep(1100);
            Tap(run, recon.Controller);
            Click<ReconWindowPresenter>("_toHospitalButton");
            Assert.Equal(HumanCharacteristic.Post.Patient, recon.Controller.Post.Value);
            Assert.Equal(recon.Controller, Object.FindObjectOfType<JailHospitalInfoWindowPresenter>().JailHospitalPresenters.Single().Human);

            run.Until(() => recon.Controller.Post.Value == HumanCharacteristic.Post.Crew, "the end of the stay", 20);
            // When the stay is over, the human has no hospital behaviour left.
            Assert.Null(Employees.GetHospitalBehaviour(recon.Controller));
        }
    }

    [Fact]
    public void AFightSavedUnfinishedIsSettledAtTheNextStart()
    {
        using (var run = new GameRun())
        {
            // employee_5 is hired and saved before the first restart, so the restarted game has
            // them on its staff.
            Hire("employee_5");
            Game.SaveState();
            run.Restart();
            // Fast and the cheat are applied after the restart, on the restarted game.
            Fast();
            Game.Controller.Recon.IsCheatReconProbability.Set(true);
            CrewReconBehaviour recon = Meeting(run, ReconEventTypes.MeetTheCop, Human("employee_5"));
            run.Until(() => recon.TheState.Value == States.Fight, "the fight", 30);
            Game.SaveState();
            run.Restart();

            // The reconer's behaviour is fetched anew, because the restart replaced it. The fight
            // saved mid-way must be settled, with the cheat's positive outcome journaled.
            recon = Recon(Human("employee_5"));
            Assert.NotEqual(States.Fight, recon.TheState.Value);
            Assert.Contains(Game.Controller.StaticData.Recon.InfoData.GetMeetCopInfo(MeetEventTypes.PositiveOutcome),
                recon.Journal.Entities.Select(e => e.Event.Info));
        }
    }

    /// <summary>
    /// Sets every event frequency to 1 and the meeting decision, fight and chase times to 1, then
    /// returns the data for further changes.
    /// </summary>
    private static ReconStaticData Fast()
    {
        ReconStaticData data = Game.Controller.StaticData.Recon;
        data.FrequencyOfEventsStats.ForEach(f => f.Frequency = 1);
        data.Meeting.MeetingDecisionTime = 1;
        data.Meeting.MeetingFightTime = 1;
        data.Meeting.RegularChaseDuration = 1;
        return data;
    }

    /// <summary>
    /// Keeps only the given meeting kind in ExploringEventsProbs and re-initialises the controller
    /// before sending. The meeting cooldown is zeroed only after the send, then the helper waits
    /// for the Meeting state.
    /// </summary>
    private static CrewReconBehaviour Meeting(GameRun run, ReconEventTypes type, IHuman human)
    {
        ReconStaticData data = Game.Controller.StaticData.Recon;
        data.ExploringEventsProbs.RemoveAll(p => p.Type != type);
        Game.Controller.Recon.Init(Game.Controller.Recon.GetState());
        CrewReconBehaviour recon = Send(run, human, "_exploringButton");
        data.ExploringCooldownTimeForMeeting = 0;
        run.Until(() => recon.TheState.Value == States.Meeting, "a meeting", 200);
        return recon;
    }

    private static IHuman Hire(string id = Crew)
    {
        // Hires through the employees controller and returns the human looked up by the same id.
        Employees.HireEmployee(id);
        return Human(id);
    }

    /// <summary>From the human's card: the recon button, then the kind's button.</summary>
    private static CrewReconBehaviour Send(GameRun run, IHuman human, string button)
    {
        Tap(run, human);
        Click<CharacterInfoWindowPresenter>("_reconButton");
        // One frame lets the selection window open before its kind button is looked up.
        run.Frames(1);
        Click<ReconSelectionWindowPresenter>(button);
        return Recon(human);
    }

    private static void Tap(GameRun run, IHuman human)
    {
        // Taps are simulated by posting the tap notification by name with the human's presenter.
        // One frame follows so the card can react.
        NotificationCenter.Instance.PostNotification("HumanWasTappedNotification", new Notification(human.GetPresenter()));
        run.Frames(1);
    }

    /// <summary>A tap on the button: only a shown, interactable one answers.</summary>
    private static void Click<T>(string button) where T : Object
    {
        var tapped = Button<T>(button).GetButton();
        // A hidden or disabled button is skipped silently, so tests assert state afterwards to
        // catch a press that did nothing.
        if (tapped.interactable && tapped.gameObject.activeInHierarchy)
        {
            tapped.onClick.Invoke();
        }
    }

    private static void ClickRow(string button)
    {
        // Clicks the named button on the first jail/hospital row found in the scene.
        Field<UIButtonPresenter>(Object.FindObjectOfType<JailHospitalInfoPresenter>(), button).GetButton().onClick.Invoke();
    }

    private static UIButtonPresenter Button<T>(string field) where T : Object => Field<UIButtonPresenter>(Object.FindObjectOfType<T>(), field);

    /// <summary>
    /// Sums the counts of owned items, casting each to ICountableItem, so an item that is not
    /// countable would throw.
    /// </summary>
    private static int Owned() => Game.Controller.User.Inventory.OwnItems.Sum(i => ((InventorySystem.Models.ICountableItem)i).Count.Value);

    private static IHuman Human(string id) => Game.Controller.User.Humans.GetHuman(id);

    private static CrewReconBehaviour Recon(IHuman human) => (CrewReconBehaviour)human.Behaviour;

    private static EmployeesController Employees => (EmployeesController)Game.Controller.User.Employees;

    private static InGameHUDController Hud => Object.FindObjectOfType<InGameHUDController>();

    private static WindowsPool Pool => MonoSingleton<WindowsPool>.Instance;

    /// <summary>The windows shown, but the debug overlay.</summary>
    private static IEnumerable<BaseWindowController> Opened => Pool.ActiveWindows.Where(w => w.Type != WindowType.DebugInfoWindow);

    /// <summary>
    /// Subscribed on the global bus, and counts how often a recon start is announced.
    /// </summary>
    private sealed class Started : IHandleMessage<ReconStartedMessage>
    {
        public int Count;

        public void Handle(object sender, ReconStartedMessage message)
        {
            Count++;
        }
    }
}
