/*
 * Drives a running game through its quest, experience and pickup flows, and checks both the user
 * model and the HUD and windows that show it. Each test opens a GameRun in a using block. It acts
 * through button handlers, message-bus posts or controller calls, then moves time on with the
 * run's Seconds, Frames or Until before it reads results. The helpers reach the live game through
 * Game.Controller.User, find scene objects with FindObjectsOfType, and read presenter internals by
 * field name through Field. Quests are looked up by TypeId, so the checks depend on the quest data
 * a fresh run starts with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Messaging;
using QuestsSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class ProgressTests
{
    /// <summary>
    /// Expression-bodied, so each access reads Game.Controller again rather than keeping a
    /// reference; after run.Restart it reaches whatever the controller then holds.
    /// </summary>
    private static IQuestsController Quests => Game.Controller.User.Quests;

    private static IExperienceController Experience => Game.Controller.User.Experience;

    private static float Money => Game.Controller.User.Wallet.Currency.Value;

    /// <summary>
    /// Keeps only components whose GameObject is active in the hierarchy, so a hidden card or
    /// presenter is not counted.
    /// </summary>
    private static IEnumerable<T> Active<T>() where T : Component =>
        Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(t => t.gameObject.activeInHierarchy);

    /// <summary>
    /// Invokes onClick directly, so the button's interactable flag and any input raycast are
    /// bypassed; only the handler itself can refuse.
    /// </summary>
    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    private static bool Shown(WindowType type) => WindowsPool.Instance.ContainsActiveWidnow(type);

    /// <summary>
    /// Single throws unless exactly one state has the TypeId. After a close or skip, Quest(2)
    /// therefore finds the replacement, because the old state has left States.
    /// </summary>
    private static IQuestState Quest(int typeId) => Quests.States.Single(q => q.TypeId == typeId);

    /// <summary>The quest window's card of the quest, after the HUD's quests button opened it.</summary>
    private static QuestItemPresenter Card(IQuestState quest) => Active<QuestItemPresenter>().Single(c => Field<IQuestState>(c, "_quest") == quest);

    /// <summary>
    /// The HUD's quests button is taken from the _questsButton field of the InGameHUDController in
    /// the scene and clicked like a tap.
    /// </summary>
    private static void OpenQuests() => Click(Field<UIButtonPresenter>(Object.FindObjectOfType<InGameHUDController>(), "_questsButton"));

    /// <summary>
    /// The true argument lets GetComponentInChildren search inactive children too. The first
    /// planter of growhouse_1 serves as the source object for pickups.
    /// </summary>
    private static IPlanterController Planter() => ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1")
        .GetComponentInChildren<GrowHouseBehaviourPresenter>(true).Planters[0].Controller;

    [Fact]
    public void TheQuestsButtonShowsACardPerQuestOfTheThreeKeptFromTheUnlockedPrototypes()
    {
        using (var run = new GameRun())
        {
            // A fresh run holds quests 1, 2 and 5; sorting makes the check independent of the
            // order of States.
            Assert.Equal(new[] { 1, 2, 5 }, Quests.States.Select(q => q.TypeId).OrderBy(t => t));
            Assert.Equal("Harvest 5 Kush", Quest(1).Description);

            OpenQuests();
            Assert.True(Shown(WindowType.QuestWindow));
            // One card per quest state, counting only active cards.
            Assert.Equal(3, Active<QuestItemPresenter>().Count());
            var bar = Field<UIProgressBarPresenter>(Card(Quest(2)), "_questProgress");
            // The bar text is current over target: quest 2 starts at 0 against a target of 200.
            Assert.Equal("0/200", Field<UILabelPresenter>(bar, "_valueProgress").GetText());

            // Copies the prototypes without TypeIds 3 and 4, before Init below drops the current
            // data.
            var three = Quests.GetData().Prototypes.Where(p => p.TypeId != 3 && p.TypeId != 4).ToList();
            Quests.Init(null, null);
            // Init with null data leaves no quest states at all.
            Assert.Empty(Quests.States);
            Quests.Init(null, new QuestsStaticData { Prototypes = three });
            // Re-initialising from only the kept prototypes yields the same three quests as the
            // default start.
            Assert.Equal(new[] { 1, 2, 5 }, Quests.States.Select(q => q.TypeId).OrderBy(t => t));
        }
    }

    [Fact]
    public void HarvestsAndEarningsProgressTheirQuestsWhichCompleteOnceAndAreAnnouncedOnTheHud()
    {
        using (var run = new GameRun())
        {
            // Created before the posts so that it records the completion they cause.
            var completes = new Posted<QuestCompleteMessage>();
            Messaging.GlobalMessageBus.Post(this, new GrowStrainMessage("Haze", 5));
            // Only the Kush harvest counts toward "Harvest 5 Kush"; the 5 Haze are ignored, which
            // leaves quest 1 at 3.
            Messaging.GlobalMessageBus.Post(this, new GrowStrainMessage("Kush", 3));
            Game.Controller.User.Wallet.Add(150);
            // Spending does not lower earning progress: +150 then -100 still reads 150.
            Game.Controller.User.Wallet.TrySubtract(100);
            Assert.Equal(3, Quest(1).CurrentProgress.Value);
            Assert.Equal(150, Quest(2).CurrentProgress.Value);
            // CalculatedProgress is progress over target: 150 / 200 = 0.75.
            Assert.Equal(0.75f, Quest(2).CalculatedProgress.Value);

            Game.Controller.User.Wallet.Add(60);
            // The first +60 brings progress to 210, past 200, and completes the quest. The second
            // +60 posts no second QuestCompleteMessage.
            Game.Controller.User.Wallet.Add(60);
            Assert.Equal(QuestStates.Completed, Quest(2).CurrentState.Value);
            Assert.Single(completes.All);
            Assert.Equal(1, Quests.SucceedQuestsCount.Value);
            var hud = Object.FindObjectOfType<InGameHUDController>();
            // The HUD badge marks a completed quest waiting to be collected.
            Assert.True(Field<GameObject>(hud, "_questsBadgeObject").activeSelf);

            // The reward notification appears only after time passes.
            run.Seconds(1);
            var notice = Object.FindObjectOfType<QuestsRewardNotificationControl>();
            Assert.Equal("Earn $200", Field<UILabelPresenter>(notice, "_headerText").GetText());
            // Tapping the notification's background opens the quest window, where the card shows
            // its passed panel.
            Click(Field<UIButtonPresenter>(notice, "_backgroundButton"));
            Assert.True(Shown(WindowType.QuestWindow));
            Assert.True(Field<GameObject>(Card(Quest(2)), "_passedPanel").activeSelf);
        }
    }

    [Fact]
    public void CollectingGivesTheRewardOnceAndOpensTheNextOfTheSeriesAndCollectingBeforeCompletionThrows()
    {
        using (var run = new GameRun())
        {
            OpenQuests();
            IQuestState earn = Quest(2);
            // The card's close button on an open quest throws, and the exception reaches the
            // caller through the click.
            var error = Assert.Throws<InvalidOperationException>(() => Click(Field<UIButtonPresenter>(Card(earn), "_closeQuestButton")));
            Assert.StartsWith("Cannot close non-completed quest", error.Message);

            // Exactly the target of 200, which completes the quest.
            Game.Controller.User.Wallet.Add(200);
            Click(Field<UIButtonPresenter>(Card(earn), "_closeQuestButton"));
            // Collecting gives 30 XP, starting from 0.
            Assert.Equal(30, Experience.CurrentExperience.Value);
            Assert.Equal(QuestStates.Closed, earn.CurrentState.Value);
            // The series continues: a new state with the same TypeId 2 replaces the closed one
            // with a higher target.
            Assert.Equal("Earn $500", Quest(2).Description);
            // The cards refresh a frame later and still number three.
            run.Frames(1);
            Assert.Equal(3, Active<QuestItemPresenter>().Count());
            Assert.Throws<InvalidOperationException>(() => earn.Close());
            // The repeated Close both throws and leaves XP at 30, so the reward is paid only once.
            Assert.Equal(30, Experience.CurrentExperience.Value);
        }
    }

    [Fact]
    public void ASkipReplacesTheQuestAndStartsTheCooldownDuringWhichASkipThrows()
    {
        using (var run = new GameRun())
        {
            OpenQuests();
            // Gives the quest progress so that the check after the skip shows the replacement
            // starting from 0.
            Game.Controller.User.Wallet.Add(150);
            IQuestState earn = Quest(2);
            Click(Field<UIButtonPresenter>(Card(earn), "_abortButton"));
            Assert.Equal(QuestStates.Skipped, earn.CurrentState.Value);
            Assert.Equal(0, Quest(2).CurrentProgress.Value);
            // The cooldown after one skip covers every quest, not only the replaced one.
            Assert.All(Quests.States, q => Assert.False(q.CanSkip.Value));
            run.Frames(1);
            // A frame later every card hides its abort button.
            Assert.False(Field<UIButtonPresenter>(Card(Quest(1)), "_abortButton").gameObject.activeSelf);

            var error = Assert.Throws<InvalidOperationException>(() => Quest(1).Skip());
            Assert.StartsWith("Skip is not allowed", error.Message);
            // A refused skip leaves quest 1 open.
            Assert.Equal(QuestStates.Open, Quest(1).CurrentState.Value);

            Game.SaveState();
            run.Restart();
            // The cooldown survives a save and a restart.
            Assert.All(Quests.States, q => Assert.False(q.CanSkip.Value));
        }
    }

    [Fact]
    public void XpAcrossTwoLevelsShowsAWindowPerLevelWhoseCloseClaimsItsRewardsOnceAndUnlocksItsContent()
    {
        using (var run = new GameRun())
        {
            var deltas = new List<int>();
            // LevelChanged passes the number of levels gained in one step.
            Experience.LevelChanged += deltas.Add;
            var levels = new Posted<NewUserLevelMessage>();
            float money = Money;
            Assert.True(Game.Controller.User.Planting.GetStrain("Haze").IsLocked.Value);
            Assert.True(Game.Controller.City.GetBuilding("sellhouse_2").IsLocked.Value);
            Experience.AddExperience(350);
            Assert.Equal(new[] { 2 }, deltas);
            // 350 XP is enough for two levels and arrives as one delta of 2, but CurrentLevel
            // stays 1 until each level is claimed in its window.
            Assert.Equal(1, Experience.CurrentLevel.Value);

            foreach (int level in new[] { 2, 3 })
            {
                // The windows come one at a time; each must show before it can be claimed.
                run.Until(() => Shown(WindowType.LevelUpWindow), "level " + level + " window", 300);
                var window = Active<LevelUpWindowPresenter>().Single();
                Assert.Equal(level.ToString(), Field<UnityEngine.UI.Text>(window, "_levelLabel").text);
                // Claiming raises CurrentLevel by one, to the level the window shows.
                Click(window.YesButton);
                Assert.Equal(level, Experience.CurrentLevel.Value);
            }
            // 50 is what remains of the 350 after both levels' thresholds.
            Assert.Equal(50, Experience.CurrentExperience.Value);
            // The two levels' money rewards add up to 250.
            Assert.Equal(money + 250, Money);
            Assert.Equal(5, Game.Controller.User.Planting.GetSeed("Haze").Count.Value);
            Assert.Contains(Game.Controller.User.Inventory.OwnItems, i => i.Type.Id == "item_lamp");
            // One NewUserLevelMessage per claimed level.
            Assert.Equal(2, levels.All.Count);

            Assert.False(Game.Controller.User.Planting.GetStrain("Haze").IsLocked.Value);
            Assert.True(Game.Controller.User.Planting.GetStrain("Diesel").IsLocked.Value);
            // Level 3 unlocks Haze and sellhouse_2, while Diesel stays locked.
            Assert.False(Game.Controller.City.GetBuilding("sellhouse_2").IsLocked.Value);
            Quest(1).Skip();
            // With the new level, skipping quest 1 draws quest 3 in its place.
            Assert.Equal(new[] { 2, 3, 5 }, Quests.States.Select(q => q.TypeId).OrderBy(t => t));
        }
    }

    [Fact]
    public void TheDebugLevelUpAddsOneLevelsThresholdAndNothingAtTheMaxLevelWhereXpIsDiscarded()
    {
        using (var run = new GameRun())
        {
            var deltas = new List<int>();
            Experience.LevelChanged += deltas.Add;
            ((UserExperienceController)Experience).LevelUp();
            Assert.Equal(new[] { 1 }, deltas);
            Assert.Equal(100, Experience.CurrentExperience.Value);

            Experience.ClaimLevel(Experience.MaxLevel);
            // Recorded at the max level, so the next two calls can be shown to change nothing.
            int xp = Experience.CurrentExperience.Value;
            ((UserExperienceController)Experience).LevelUp();
            Experience.AddExperience(500);
            Assert.Equal(xp, Experience.CurrentExperience.Value);
            // No LevelChanged was raised beyond the first, and the extra XP is not kept.
            Assert.Equal(new[] { 1 }, deltas);
        }
    }

    [Fact]
    public void APickupCompletesOnceWhenTappedAfterItsDelayOrOnPause()
    {
        using (var run = new GameRun())
        {
            // Spawns a pickup presenter over the planter instead of adding XP at once.
            Experience.AddExperianceViaPickup(Planter(), ExperienceType.Harvesting);
            var shown = Active<PickupXPPresenter>().Single();
            // The pickup needs a delay before it accepts a tap.
            run.Seconds(1);
            Click(Field<UIButtonPresenter>(shown, "_button"));
            run.Seconds(1);
            // A harvesting pickup is worth 10 XP once tapped.
            Assert.Equal(10, Experience.CurrentExperience.Value);

            Experience.AddExperianceViaPickup(Planter(), ExperienceType.CelebrityFound);
            run.Seconds(5);
            // An untapped CelebrityFound pickup has paid nothing after 5 s. By 7 s it has
            // completed on its own for 50 more (10 + 50 = 60) and left the screen.
            Assert.Equal(10, Experience.CurrentExperience.Value);
            run.Seconds(2);
            Assert.Equal(60, Experience.CurrentExperience.Value);
            Assert.Empty(Active<PickupXPPresenter>());

            int seeds = 0;
            // The callback counts completions of a seed pickup sourced from the planter.
            var seed = new PickupSeed(Game.Controller.User.Planting.GetStrain("Kush"), 1, p => seeds++) { Source = Planter() };
            Messaging.GlobalMessageBus.Post(this, seed);
            Game.Pause();
            Game.Resume();
            Game.Pause();
            // The first pause completes the pending pickup; resuming and pausing again does not
            // run it a second time.
            Assert.Equal(1, seeds);
        }
    }
}
