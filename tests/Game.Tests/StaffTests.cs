/*
 * Drives the game through the same paths a player uses to check staffing: tapping people to open
 * their cards, hiring and firing locals, renaming and dressing crew, posting crew to building
 * slots through the staff window, and discovering and buying celebrities. Every test opens a
 * GameRun, acts through gestures, button click handlers and alert answers, and then asserts on the
 * user model, posted messages and window fields. The private helpers keep no state of their own.
 * They reach the live game through singletons such as Game.Controller, WindowsPool and
 * ViewController, and pass widget owners and member names to Field. Hire waits for the person to
 * appear before tapping, so it needs a run that can advance frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Messaging;
using InputSystem;
using InventorySystem.Models;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;
using static Fields;

public class StaffTests
{
    private static IUserController User => Game.Controller.User;

    /// <summary>
    /// Resolved on every call rather than cached, so each lookup goes through the user's current
    /// humans.
    /// </summary>
    private static IHuman Human(string id) => User.Humans.GetHuman(id);

    /// <summary>
    /// Fetched anew on every access; it is the card of whichever human was tapped last.
    /// </summary>
    private static CharacterInfoWindowPresenter Card => View<CharacterInfoWindowPresenter>(WindowType.CharacterInfoWindow);

    /// <summary>
    /// Null when no alert presenter exists, so assertions on it compare a message against null
    /// instead of throwing.
    /// </summary>
    private static string Alert => Object.FindObjectOfType<AlertWindowPresenter>()?.Message;

    private static bool Shown(WindowType type) => WindowsPool.Instance.ContainsActiveWidnow(type);

    /// <summary>
    /// Finds the window's controller in the pool and passes it, with the name "_presenter", to
    /// Field, giving the typed view the tests inspect.
    /// </summary>
    private static T View<T>(WindowType type) => Field<T>(WindowsPool.Instance.GetWindowControllerByType(type), "_presenter");

    /// <summary>
    /// Fires the button's click listeners directly, as a press would, without any pointer event.
    /// </summary>
    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    private static void Click(object owner, string button) => Click(Field<UIButtonPresenter>(owner, button));

    /// <summary>
    /// Uses activeSelf, the object's own flag, so a widget counts as shown even if a parent is
    /// hidden.
    /// </summary>
    private static bool Visible(object owner, string name) => Field<Component>(owner, name).gameObject.activeSelf;

    /// <summary>Button 1 is No/OK/Sure, button 2 is Yes, as the alert's type orders them.</summary>
    private static void Answer(bool second)
    {
        // Assumes an alert is open; with none, alert is null and the call below throws.
        var alert = Object.FindObjectOfType<AlertWindowPresenter>();
        if (second)
        {
            alert.OnButton2Clicked();
        }
        else
        {
            alert.OnButton1Clicked();
        }
    }

    /// <summary>
    /// The simple tap that the input manager hands to its listeners for a touch on the human (which object a touch
    /// hits, among the people crowding a crossing, is the input's own concern).
    /// </summary>
    private static void Tap(GameRun run, IHuman human)
    {
        // The gesture carries only its type and its target object, so the person is handed to the
        // input manager directly.
        var gesture = new Gesture { Type = GestureType.SimpleTap, Target = human.GetPresenter().gameObject };
        // The handler is non-public, so it is found by name through reflection and invoked on the
        // singleton with the gesture as its only argument.
        typeof(InputManager).GetMethod("SimpleTap_OnGesture", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(InputManager.Instance, new object[] { gesture });
        // One frame passes before callers look at the card or the selection.
        run.Frames(1);
    }

    /// <summary>A Local not yet in the city is waited for: the citizens' queue brings him.</summary>
    private static void Hire(GameRun run, string id)
    {
        // Polls until the human is enabled, within the limit of 300 given here, with a label
        // naming what was waited for.
        run.Until(() => Human(id).Enabled.Value, id + " in the city", 300);
        Tap(run, Human(id));
        // Presses Hire on the opened card; the caller asserts whether it succeeds, raises an alert
        // or is refused.
        Click(Card, "_hireButton");
    }

    [Fact]
    public void TappingAHumanOpensHisCardWithHireForALocalAndFireButNoRenameForARadioWorker()
    {
        using (var run = new GameRun())
        {
            // employee_3 is a Local: his card offers Hire at a price and shows no item slots.
            IHuman local = Human("employee_3");
            Tap(run, local);
            Assert.True(Shown(WindowType.CharacterInfoWindow));
            Assert.True(local.IsSelected.Value);
            Assert.True(Visible(Card, "_hireButton"));
            Assert.Equal("$290", Field<UILabelPresenter>(Card, "_hirePriceLabel").GetText());
            Assert.False(Visible(Card, "_fireButton"));
            Assert.False(Visible(Card, "_renameButton"));
            Assert.All(Field<CharacterItemButtonPresenter[]>(Card, "_items"), slot => Assert.False(slot.gameObject.activeSelf));

            // Tapping another human moves the selection, so the first one is deselected and the
            // same card now shows employee_1.
            Tap(run, Human("employee_1"));
            Assert.False(local.IsSelected.Value);
            Assert.Equal("Radio DJ", Field<Text>(Card, "_professionLabel").text);
            Assert.False(Visible(Card, "_hireButton"));
            Assert.False(Visible(Card, "_fireButton"));
            Assert.False(Visible(Card, "_renameButton"));
            // A radio worker's card shows every item slot but none of the hire, fire or rename
            // buttons.
            Assert.All(Field<CharacterItemButtonPresenter[]>(Card, "_items"), slot => Assert.True(slot.gameObject.activeSelf));

            // Taking the shown human out of the pool closes his open card.
            ViewController.Instance.HumanPoolPresenter.DeactivateHuman(Human("employee_1").GetPresenter());
            Assert.False(Shown(WindowType.CharacterInfoWindow));
        }
    }

    [Fact]
    public void HiringTakesThePriceAndMakesTheLocalACrewMemberWhomFiringDismissesAfterTheConfirmation()
    {
        using (var run = new GameRun())
        {
            var hired = new Posted<HireHumanMessage>();
            var fired = new Posted<FireHumanMessage>();
            IHuman local = Human("employee_3");
            // The price is $290 and the wallet ends at 360, so it held 350 before this: 350 + 300
            // - 290 = 360.
            User.Wallet.Add(300);

            Hire(run, "employee_3");
            Assert.Equal(360f, User.Wallet.Currency.Value);
            Assert.Equal(HumanCharacteristic.Post.Crew, local.Post.Value);
            Assert.Same(local, User.Employees.Employees.Single().Human);
            Assert.Equal(1, User.Employees.TeamSize.Value);
            Assert.Same(local, hired.All.Single().Human);
            Assert.False(Visible(Card, "_hireButton"));
            Assert.True(Visible(Card, "_fireButton"));
            // Two seconds on, the hired man is still enabled in the city.
            run.Seconds(2);
            Assert.True(local.Enabled.Value);

            Click(Card, "_fireButton");
            Assert.Equal("Are you sure you want to dismiss this employee?", Alert);
            // Button 1 declines the dismissal, so he stays employed.
            Answer(false);
            Assert.True(User.Employees.ContainsEmployee("employee_3"));
            // Firing an id that is not employed posts no fire message.
            User.Employees.FireEmployee("nobody");
            Assert.Empty(fired.All);

            Click(Card, "_fireButton");
            // Button 2 confirms: the employee list empties, his post returns to None and the card
            // closes.
            Answer(true);
            Assert.Empty(User.Employees.Employees);
            Assert.Equal(0, User.Employees.TeamSize.Value);
            Assert.Equal(HumanCharacteristic.Post.None, local.Post.Value);
            Assert.Same(local, fired.All.Single().Human);
            Assert.False(Card.gameObject.activeSelf);

            // He is hired again before the selection check, and the Posted for selections is
            // created only after that.
            Hire(run, "employee_3");
            var selected = new Posted<SelectEmployeeMessage>();
            // With every window hidden, tapping a crew member yields exactly one employee
            // selection message.
            MonoSingleton<WindowsPool>.Instance.HideAllWindows();
            Tap(run, local);
            Assert.Single(selected.All);
        }
    }

    [Fact]
    public void HiringIsRefusedWithoutTheMoneyForOtherThanLocalsAndAtTheTeamLimit()
    {
        using (var run = new GameRun())
        {
            // 350 - 100 leaves 250, below the $290 price.
            User.Wallet.TrySubtract(100);
            Hire(run, "employee_3");
            Assert.Equal("Not enough money!", Alert);
            // After the refusal, the balance and his Local post are unchanged.
            Answer(false);
            Assert.Equal(250f, User.Wallet.Currency.Value);
            Assert.Equal(HumanCharacteristic.Post.Local, Human("employee_3").Post.Value);

            User.Wallet.Add(1000);
            // Any active customer whose controller is enabled serves as a citizen who is not a
            // Local.
            IHuman citizen = ViewController.Instance.HumanPoolPresenter.GetActiveCustomers()
                .First(c => c.Controller.Enabled.Value).Controller;
            Hire(run, citizen.Id);
            Assert.Equal("You can't hire this person.", Alert);
            Answer(false);

            // With 1250 in the wallet, employee_3 costs 290 and employee_4 costs 350, filling the
            // limit of two.
            Hire(run, "employee_3");
            Hire(run, "employee_4");
            Assert.Equal(2, User.Employees.MaxTeamSize.Value);
            Hire(run, "employee_5");
            // The refusal of the third leaves the balance at 1250 - 290 - 350 = 610 and the crew
            // at two.
            Assert.StartsWith("Your crew is full (2/2).", Alert);
            Assert.Equal(1250f - 290 - 350, User.Wallet.Currency.Value);
            Assert.Equal(2, User.Employees.Employees.Count);
        }
    }

    [Fact]
    public void ARenamedCrewMemberKeepsHisCleanedUpNameAcrossASaveAndAnEmptyNameKeepsTheOldOne()
    {
        using (var run = new GameRun())
        {
            User.Wallet.Add(300);
            Hire(run, "employee_5");
            var input = Field<InputField>(Card, "_inputField");
            // Opens the rename field, types, ends editing to commit the text, and waits a second
            // for the name to apply.
            void Rename(string typed)
            {
                Click(Card, "_renameButton");
                input.text = typed;
                input.DeactivateInputField();
                run.Seconds(1);
            }

            // The expected name drops the '!', collapses the run of spaces and loses the trailing
            // xyz.
            Rename("Bo!b   Ray_2.xyz");
            Assert.Equal("Bob Ray_2.", Human("employee_5").DisplayName);
            Assert.Equal("Bob Ray_2.", Field<Text>(Card, "_nameLabel").text);
            // Typing only symbols leaves nothing, so the previous name stays and the field is
            // refilled with it.
            Rename("#!?");
            Assert.Equal("Bob Ray_2.", Human("employee_5").DisplayName);
            Assert.Equal("Bob Ray_2.", input.text);

            // Saved, then restarted: the name, the Crew post and the employment all come back from
            // the save.
            Game.SaveState();
            run.Restart();
            Assert.Equal("Bob Ray_2.", Human("employee_5").DisplayName);
            Assert.Equal(HumanCharacteristic.Post.Crew, Human("employee_5").Post.Value);
            Assert.True(User.Employees.ContainsEmployee("employee_5"));
        }
    }

    [Fact]
    public void AnOutfitFromTheInventoryDressesTheCrewMemberAndRaisesHisStatsAndRemovingItReturnsIt()
    {
        using (var run = new GameRun())
        {
            // The cap's type comes from the catalog of item types, and one is then added to the
            // owned inventory.
            ItemType cap = User.Inventory.ItemTypes.ItemTypes.First(t => t.Id == "item_cap");
            User.Inventory.Add(cap);
            User.Wallet.Add(300);
            Hire(run, "employee_3");
            IHuman crew = Human("employee_3");
            // Slot 0 of the card's item slots is the outfit slot, as the inventory tab opened
            // below confirms.
            var outfit = Field<CharacterItemButtonPresenter[]>(Card, "_items")[0];

            // An empty slot opens the inventory on its Outfit tab.
            Click(outfit);
            Assert.True(Shown(WindowType.InventoryWindow));
            Assert.Equal(ItemCategories.Outfit, Field<ItemCategories>(View<InventoryWindowPresenter>(WindowType.InventoryWindow), "_activeTabType"));
            ((IItemOwner)outfit).SetItem(User.Inventory.RemoveAndUse(cap));
            // The item is set on the slot directly through IItemOwner instead of being picked in
            // the inventory window; the cap raises charisma from 3, seen after removal, to 4.
            Assert.Equal("cap", crew.Suit.Value);
            Assert.Equal(4, crew.Charisma.Value);
            // The owned entry stays with a count of 0 rather than disappearing.
            Assert.Equal(0, User.Inventory.OwnItems.Single().Count.Value);

            // The info button toggles the more-info window: the first click opens it, the second
            // closes it.
            Click(Card, "_showInfoButton");
            var moreInfo = View<MoreInfoWindowPresenter>(WindowType.MoreInfoWindow);
            Assert.True(Shown(WindowType.MoreInfoWindow));
            Assert.Equal("4", Field<Text>(moreInfo, "characterCharismaLabel").text);
            Assert.Equal("6", Field<Text>(moreInfo, "characterStrengthLabel").text);
            Click(Card, "_showInfoButton");
            Assert.False(Shown(WindowType.MoreInfoWindow));

            // Clicking a filled slot offers the remove panel; its button takes the cap off and
            // returns it to the inventory.
            Click(outfit);
            Click(Field<CharacterInfoRemovePanelPresenter>(Card, "_removePanelPresenter"), "_button");
            Assert.Null(outfit.Item);
            Assert.Empty(crew.Items);
            Assert.Equal(3, crew.Charisma.Value);
            Assert.Equal(1, User.Inventory.OwnItems.Single().Count.Value);
        }
    }

    [Fact]
    public void TheStaffWindowSortsItsCrewAndFromABuildingSlotPostsACrewMemberThereReplacesHimAndRemovesHim()
    {
        using (var run = new GameRun())
        {
            User.Wallet.Add(1000);
            Hire(run, "employee_3");
            Hire(run, "employee_4");
            // Opened from the HUD, the staff window has no building slot, so every row offers
            // search.
            Click(Game.Controller.InGameHUDController, "_staffButton");
            var staff = View<StaffWindowPresenter>(WindowType.StaffWindow);
            Assert.True(Shown(WindowType.StaffWindow));
            Assert.Equal("2/2", Field<Text>(staff, "_employeesCount").text);
            Assert.All(staff.StaffPresenters, row => Assert.True(Visible(row, "_buttonSearch")));
            // The strength sort: weakest first (employee_4, 3), then, tapped again, strongest first.
            var strength = Field<SortButtonPresenter[]>(staff, "_sortButtons").Single(b => b.FilterName == FilterType.Strength);
            Field<Button>(strength, "_button").onClick.Invoke();
            Assert.Equal(new[] { "employee_4", "employee_3" }, staff.StaffPresenters.Select(r => r.Employee.Human.Id));
            Field<Button>(strength, "_button").onClick.Invoke();
            Assert.Equal(new[] { "employee_3", "employee_4" }, staff.StaffPresenters.Select(r => r.Employee.Human.Id));
            // Without a building slot, selecting a row leaves Use hidden.
            Click(staff.StaffPresenters.First(), "_buttonSelect");
            Assert.False(Visible(staff, "_buttonUse"));

            IBuildingController growhouse = ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1").Controller;
            // The info window of growhouse_1 is built and shown by hand.
            var window = new BuildingInfoWindowController();
            window.Init(growhouse.GetPresenter());
            WindowsPool.Instance.ShowWindow(window);
            // The unlocked contents are read as an untyped list, so the first slot's StaffButton
            // is fetched by reflection; pressing it reopens the staff window for that slot.
            var slot = Field<System.Collections.IList>(View<BuildingInfoWindowPresenter>(WindowType.BuildingInfoWindow), "_unlockedContents")[0];
            Click((UIButtonPresenter)slot.GetType().GetProperty("StaffButton").GetValue(slot));
            Assert.True(Shown(WindowType.StaffWindow));
            StaffInfoPresenter Row(string id) => staff.StaffPresenters.Single(r => r.Employee.Human.Id == id);

            Click(Row("employee_3"), "_buttonSelect");
            // Use posts the selected employee_3 into slot 0, and his row then names the building.
            Click(staff, "_buttonUse");
            Assert.Same(Human("employee_3"), growhouse.Staff[0].Human);
            Assert.Equal(growhouse.DisplayName, Field<Text>(Row("employee_3"), "_building").text);

            Click(Row("employee_4"), "_buttonSelect");
            Click(staff, "_buttonUse");
            // Slot 0 is taken, so Use first asks about removing the current member.
            Assert.Equal("Do you want to remove current crew member from the building?", Alert);
            // Answer(false) presses button 1, and the asserts below show the replacement going
            // through: employee_4 is in the slot and employee_3 is out of the building.
            Answer(false);
            Assert.Same(Human("employee_4"), growhouse.Staff[0].Human);
            Assert.False(growhouse.ContainsEmployee(Human("employee_3")));

            Assert.True(Visible(staff, "_buttonRemove"));
            // Remove answered with button 1 likewise goes through and empties slot 0.
            Click(staff, "_buttonRemove");
            Answer(false);
            Assert.Null(growhouse.Staff[0]);
        }
    }

    [Fact]
    public void ACrewMemberPostedToASlotWalksToItsPointAndWorksThereAsTheRadioDJsSitAtTheirPanels()
    {
        using (var run = new GameRun())
        {
            User.Wallet.Add(1000);
            Hire(run, "employee_3");
            IHuman crew = Human("employee_3");
            BuildingPresenter growhouse = ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1");
            // Posting through the controller, without the UI, leaves him Crew until he reaches the
            // slot.
            growhouse.Controller.AddEmployee(User.Employees.GetEmployee("employee_3"), 0);
            Assert.Equal(HumanCharacteristic.Post.Crew, crew.Post.Value);

            // He turns Staff only on arrival; the walk is allowed up to 900.
            run.Until(() => crew.Post.Value == HumanCharacteristic.Post.Staff, "the walk to the staff point", 900);
            Assert.True(Field<StandbyPoint[]>(growhouse, "_staffPoints")[0].ContainHuman(crew.GetPresenter()));
            // Every working place of group 0 is a planter assigned to him.
            Assert.All(growhouse.Controller.Behaviour.GetWorkingPlacesByGroup(0), p => Assert.Same(crew, ((PlanterController)p).AssignedStaff.Value.Human));
            Vector3 point = crew.Position.Value;
            // Ten seconds later he has not moved.
            run.Seconds(10);
            Assert.Equal(point, crew.Position.Value);
            Assert.IsType<GameRolesBehaviourSystem.StaffHumanBehaviour>(crew.Behaviour);
            // Both radio DJs run the radio station behaviour at the station's own position.
            foreach (string dj in new[] { "employee_1", "employee_2" })
            {
                Assert.IsType<GameRolesBehaviourSystem.RadioStationStaffBehaviour>(Human(dj).Behaviour);
                Assert.Equal(ViewController.Instance.CityPresenter.GetBuildingForID("radiostation_1").transform.position, Human(dj).Position.Value);
            }
        }
    }

    [Fact]
    public void ARadioDJHiddenAndShownAgainGoesBackToWork()
    {
        using (var run = new GameRun())
        {
            GameObject dj = Human("employee_1").GetPresenter().gameObject;
            // Disabling and re-enabling the object, then letting a frame pass, must leave an
            // active behaviour set again.
            dj.SetActive(false);
            dj.SetActive(true);
            run.Frames(1);
            Assert.NotNull(Field<IHumanBehaviour>(Human("employee_1").Behaviour, "_activeBehaviour"));
        }
    }

    [Fact]
    public void ABuildingTakesAnEmployeeOnceAndNoMoreThanItsCells()
    {
        using (var run = new GameRun())
        {
            User.Wallet.Add(1000);
            // Hired directly through the model, skipping the cards and the price check.
            User.Employees.HireEmployee("employee_3");
            User.Employees.HireEmployee("employee_4");
            IBuildingController growhouse = ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1").Controller;
            IEmployee first = User.Employees.GetEmployee("employee_3");

            Assert.True(growhouse.AddEmployee(first));
            // A second add of the same employee is refused.
            Assert.False(growhouse.AddEmployee(first));
            // With a single cell, a different employee is refused too.
            Assert.False(growhouse.AddEmployee(User.Employees.GetEmployee("employee_4")));
            Assert.Equal(1, growhouse.CellsCount.Value);

            // Firing also takes him out of the building.
            User.Employees.FireEmployee("employee_3");
            Assert.False(growhouse.ContainsEmployee(first));
        }
    }

    [Fact]
    public void TappingACelebrityDiscoversHimOnceForExperienceAndTellsOfEverySelection()
    {
        using (var run = new GameRun())
        {
            var selected = new Posted<SelectCelebrityMessage>();
            IHuman celebrity = Human("celebrity_2");
            Click(Game.Controller.InGameHUDController, "_collectionButton");
            var tab = Object.FindObjectOfType<CollectionCollectionTabPresenter>();
            Field<Toggle>(tab, "_specialsTabToggle").isOn = true;
            var celebrities = Field<CelebrityCollectionWindowPresenter>(tab, "_celebritySubtab");
            // Before any discovery the counter reads 0/1.
            Assert.Equal("0/1", Field<UILabelPresenter>(celebrities, "_counters").GetText());
            GameRun.Close(Object.FindObjectOfType<CollectionWindowPresenter>());
            // The celebrity must be in the city before he can be tapped.
            run.Until(() => celebrity.Enabled.Value, "a celebrity in the city", 300);

            Tap(run, celebrity);
            // The first tap marks him found, and the collection's counter and his entry switch to
            // opened.
            Assert.True(celebrity.Found.Value);
            Click(Game.Controller.InGameHUDController, "_collectionButton");
            Assert.Equal("1/1", Field<UILabelPresenter>(celebrities, "_counters").GetText());
            var entry = celebrities.GetComponentsInChildren<CelebrityItemPresenter>().Single(e => e.Human == celebrity);
            Assert.True(Field<GameObject>(entry, "_openedStateObj").activeSelf);
            GameRun.Close(Object.FindObjectOfType<CollectionWindowPresenter>());
            // The experience arrives some time after the tap and comes to 50.
            run.Until(() => User.Experience.CurrentExperience.Value > 0, "the pickup's experience", 100);
            Assert.Equal(50, User.Experience.CurrentExperience.Value);

            // Deselected and tapped again, he gives no more experience, yet a second selection
            // message is posted with Founded false.
            celebrity.Select(false);
            Tap(run, celebrity);
            run.Seconds(8);
            Assert.Equal(50, User.Experience.CurrentExperience.Value);
            Assert.Equal(new[] { true, false }, selected.All.Select(m => m.Founded));
        }
    }

    [Fact]
    public void ACelebrityIsRefusedUnpaidAndJoinsWithABonusSlotWhenATestPaysForHim()
    {
        using (var run = new GameRun())
        {
            IHuman celebrity = Human("celebrity_2");
            // cards counts notifications asking for the celebrity card; requests counts billing
            // transaction callbacks.
            int cards = 0, requests = 0;
            NotificationCenter.Instance.AddObserver(n => cards++, "CelebrityInfoShouldBeOpenedNotification");
            Action<BillingTransaction[], string> requested = (t, e) => requests++;
            Billing.DidReceiveTransactionInfoEvent += requested;
            // The collection's celebrities tab, whose entry of celebrity_2 opens his card.
            Click(Game.Controller.InGameHUDController, "_collectionButton");
            var tab = Object.FindObjectOfType<CollectionCollectionTabPresenter>();
            Field<Toggle>(tab, "_specialsTabToggle").isOn = true;
            // Clicking the entry for celebrity_2 posts one such notification and opens the card
            // window with its hire panel.
            Click(Field<CelebrityCollectionWindowPresenter>(tab, "_celebritySubtab").GetComponentsInChildren<CelebrityItemPresenter>().Single(e => e.Human == celebrity));
            Assert.Equal(1, cards);
            Assert.True(Shown(WindowType.CardWindow));
            var card = View<CardWindowPresenter>(WindowType.CardWindow);
            Assert.True(Field<GameObject>(card, "_hirePanel").activeSelf);

            // Unpaid, Hire makes one billing request and ends in a store alert; nothing is bought
            // and the limit stays at 2.
            Click(card, "_hireButton");
            run.Seconds(1);
            // The handler is removed before the paid attempt, so only the first request is
            // counted.
            Billing.DidReceiveTransactionInfoEvent -= requested;
            Assert.Equal(1, requests);
            Assert.Equal("Store unreachable", Alert);
            Answer(false);
            Assert.False(celebrity.Purchased.Value);
            Assert.Equal(2, User.Employees.MaxTeamSize.Value);

            // The product is marked paid, so the next Hire buys him, raises the team limit to 3
            // and brings him into the city.
            NPBinding.Billing.TestOnlySetPaid("com.game.celebrity_2");
            Click(card, "_hireButton");
            run.Seconds(1);
            Assert.True(celebrity.Purchased.Value);
            Assert.Equal(3, User.Employees.MaxTeamSize.Value);
            Assert.True(ViewController.Instance.HumanPoolPresenter.IsHumanActivated(celebrity.GetPresenter()));
            Assert.True(celebrity.Enabled.Value);
            // The first close leaves the card window up with the hire panel hidden; the second
            // close hides it.
            GameRun.Close(card);
            Assert.True(Shown(WindowType.CardWindow));
            Assert.False(Field<GameObject>(card, "_hirePanel").activeSelf);
            GameRun.Close(card);
            Assert.False(Shown(WindowType.CardWindow));
            // SetPurchased refuses a celebrity already bought, and also employee_3, a Local.
            Assert.Throws<InvalidOperationException>(() => celebrity.SetPurchased());
            Assert.Throws<InvalidOperationException>(() => Human("employee_3").SetPurchased());
        }
    }
}
