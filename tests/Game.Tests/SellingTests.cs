/*
 * Plays the selling side of the game in a running GameRun. Customers queue at the first cashbox of
 * sellhouse_1 and trade there automatically, by hand through the manual trading window, or through
 * a hired seller, and payments land in the wallet. The helpers stock the shop by passing a
 * delivery token through the shop's begin and finish callbacks, gather non-silent trade results
 * from the cashbox's OnTradeFinished event, level the user up through the level-up window, and
 * enter the shop's inside view. Tests speed play with Time.timeScale and wait with run.Until,
 * whose last argument bounds the wait. Money is checked against the starting 350 plus the strain's
 * GetPriceForDemand of the amount sold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Messaging;
using DeliverySystem;
using GameRolesBehaviourSystem;
using NotificationScripts;
using PlantsModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Inside = GameConstants.BuildingConstants.BuildingLook;
using State = ManualTradingWindowPresenter.ManualTradingState;
using static Fields;

public class SellingTests
{
    /// <summary>
    /// The cast throws if sellhouse_1's behaviour is of another type.
    /// </summary>
    private static SellHouseBehaviourController Shop => (SellHouseBehaviourController)Game.Controller.City.GetBuilding("sellhouse_1").Behaviour;

    private static float Wallet => Game.Controller.User.Wallet.Currency.Value;

    private static PlantStrain Strain(string name) => Game.Controller.User.Planting.GetStrain(name);

    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    /// <summary>
    /// Reads the Text held in a UILabelPresenter field of the owner.
    /// </summary>
    private static string Label(object owner, string name) => Field<Text>(Field<UILabelPresenter>(owner, name), "_label").text;

    /// <summary>
    /// Formats shares in MarketDemands order, for example "Kush=60 Haze=40".
    /// </summary>
    private static string Shares() => string.Join(" ", Game.Controller.User.Demands.MarketDemands.Select(d => d.Strain.StrainName + "=" + d.MarketShare.Value));

    /// <summary>A jar of the strain arrives at the shop, as the conveyor's delivery ends.</summary>
    private static void Stock(SellHouseBehaviourController shop, string strain, int amount)
    {
        // The token carries a fresh default container and a Harvest of the given amount.
        var token = new HarvestDeliveryToken(WeedContainerController.Create(WeedContainerState.CreateDefault()), shop, new Harvest(Strain(strain), amount));
        shop.DeliveryBegan(token);
        // Begin then finish, in the order a delivery runs; the goods count after the finish.
        shop.DeliveryFinished(token);
    }

    /// <summary>The results of the cashbox's trades that a customer waited for (restarts of a trade are silent).</summary>
    private static List<TradeResults> Trades(CashboxController cashbox)
    {
        var results = new List<TradeResults>();
        // Subscribed before any trade, so the returned list fills as trades end and callers read
        // it later.
        cashbox.Trading.OnTradeFinished += (customer, result, silent) =>
        {
            if (!silent)
            {
                results.Add(result);
            }
        };
        return results;
    }

    /// <summary>The experience of the next level, claimed in the level-up window.</summary>
    private static void LevelUp(GameRun run, int level)
    {
        var experience = Game.Controller.User.Experience;
        // Adds exactly the XP of the step from level - 1 to level.
        experience.AddExperience(experience.GetNextLevelExperience(level - 1));
        run.Until(() => UnityEngine.Object.FindObjectOfType<LevelUpWindowPresenter>() != null, "the level-up window", 300);
        Click(UnityEngine.Object.FindObjectOfType<LevelUpWindowPresenter>().YesButton);
        // The window's Yes claims the level.
        Assert.Equal(level, experience.CurrentLevel.Value);
    }

    private static SaleProcessWindowPresenter EnterShop(GameRun run)
    {
        Game.Controller.ShowInsideView(Shop.Building);
        // Waits until the building's look reaches Inside before searching the canvas for the sale
        // window.
        run.Until(() => Shop.Building.Look.Value == Inside.Inside, "the shop's inside", 100);
        return CanvasFinder.GetMainCanvas().transform.FindChild("SaleProcessWindow").GetComponent<SaleProcessWindowPresenter>();
    }

    /// <summary>Taps the trade button of the sale progress bar once an idle trade runs; the manual trading window.</summary>
    private static ManualTradingWindowPresenter TakeOver(GameRun run, SaleProcessWindowPresenter progress, CashboxController cashbox)
    {
        // The trade button only takes over a trade that is running idle.
        run.Until(() => cashbox.Trading.CurrentBehaviour is IdleTradingBehaviour, "an idle trade", 1000);
        run.Frames(1);
        Click(progress.TradeButton);
        return UnityEngine.Object.FindObjectOfType<ManualTradingWindowPresenter>();
    }

    [Fact]
    public void ACustomerLeavesTheEmptyShopAndBuysItsDemandInTheStockedOneAtTheMarketPrice()
    {
        using (var run = new GameRun())
        using (var refused = new Posted<CantBuyDesiredWeedMessage>())
        using (var served = new Posted<ServeCustomerMessage>())
        {
            CashboxController cashbox = Shop.Cashboxes[0];
            List<TradeResults> trades = Trades(cashbox);
            // Four times faster play, so that customers arrive within the wait limits.
            Time.timeScale = 4f;

            run.Until(() => cashbox.Trading.Customer != null, "a customer at the cashbox", 300);
            IHuman first = cashbox.Trading.Customer;
            Assert.True(cashbox.Queue.Contains(first));
            // At the start only Kush is on the market, so the first customer demands it.
            Assert.Same(Strain("Kush"), first.Demand.Strain);
            Assert.IsType<IdleTradingBehaviour>(cashbox.Trading.CurrentBehaviour);
            run.Until(() => trades.Count == 1, "the trade's end", 100);
            // With nothing stocked, the trade ends in Fail and posts a CantBuyDesiredWeedMessage
            // for Kush.
            Assert.Equal(TradeResults.Fail, trades[0]);
            Assert.Same(Strain("Kush"), refused.All.Single().Strain);
            run.Until(() => first.Behaviour is CitizenHumanBehaviour, "the customer leaving", 50);
            Assert.False(cashbox.Queue.Contains(first));
            // The refused customer leaves the queue and goes back to citizen behaviour, and no
            // money changes hands.
            Assert.Equal(350f, Wallet);

            Stock(Shop, "Kush", 10);
            run.Until(() => trades.Contains(TradeResults.Success), "a sale", 3000);
            // The amount sold is taken from the stock left: 7 left of 10 means 3 sold, and the
            // wallet must be 350 plus GetPriceForDemand(3).
            int sold = 10 - Shop.GetGoods(Strain("Kush")).Count;
            Assert.Equal(350f + Strain("Kush").GetPriceForDemand(sold), Wallet);
            // Exactly one ServeCustomerMessage, and it reports Success.
            Assert.Equal(TradeResults.Success, served.All.Single().Result);
        }
    }

    [Fact]
    public void InsideTheShopTheTradeButtonTurnsTheTradeIntoManualTradingThatTheWindowRuns()
    {
        using (var run = new GameRun())
        {
            CashboxController cashbox = Shop.Cashboxes[0];
            List<TradeResults> trades = Trades(cashbox);
            Stock(Shop, "Kush", 10);
            SaleProcessWindowPresenter progress = EnterShop(run);
            Click(progress.TradeButton);
            // Tapped before any trade runs, the button starts nothing.
            Assert.Null(cashbox.Trading.CurrentBehaviour);
            Time.timeScale = 4f;

            ManualTradingWindowPresenter window = TakeOver(run, progress, cashbox);
            Assert.IsType<ManualTradingBehaviour>(cashbox.Trading.CurrentBehaviour);
            // Taking over sets InManualTrading to this cashbox, resets the closest trading
            // progress to 0, and hides the progress window.
            Assert.Same(cashbox, Shop.InManualTrading.Value);
            Assert.Equal(0f, Shop.ClosestTradingProgress.Value);
            Assert.False(progress.IsActive);
            Assert.True(window.gameObject.activeSelf);
            Assert.Equal(State.IntroAvailable, window.CurrentState);
            // The bubble shows the demanded strain in capitals.
            Assert.Equal("KUSH", Label(window, "_tradingBubbleText"));
            Assert.Equal("Hire a staff member to assign him to the shop", Label(window, "_noStaffText"));
            Click(Field<UIButtonPresenter>(window, "_tradingButtonNo"));
            // No fails the trade, closes the window and clears InManualTrading.
            Assert.Equal(new[] { TradeResults.Fail }, trades);
            Assert.False(window.gameObject.activeSelf);
            Assert.Null(Shop.InManualTrading.Value);

            // Yes is pressed on each new trade until one succeeds; the cap of 20 results stops the
            // loop if none does.
            while (!trades.Contains(TradeResults.Success) && trades.Count < 20)
            {
                Click(Field<UIButtonPresenter>(TakeOver(run, progress, cashbox), "_tradingButtonYes"));
            }
            int sold = 10 - Shop.GetGoods(Strain("Kush")).Count;
            Assert.Equal(350f, Wallet);
            // The sale has not paid yet, because the coins fly to the wallet first and the money
            // is credited only then.
            run.Until(() => Wallet > 350f, "the coins flying to the wallet", 50);
            Assert.Equal(350f + Strain("Kush").GetPriceForDemand(sold), Wallet);
        }
    }

    [Fact]
    public void WithoutTheDemandedStrainYesStaysOffUntilTheCustomersPatienceRunsOut()
    {
        using (var run = new GameRun())
        {
            CashboxController cashbox = Shop.Cashboxes[0];
            List<TradeResults> trades = Trades(cashbox);
            // Only Haze is stocked, while the customers demand Kush.
            Stock(Shop, "Haze", 10);
            SaleProcessWindowPresenter progress = EnterShop(run);
            Time.timeScale = 4f;

            ManualTradingWindowPresenter window = TakeOver(run, progress, cashbox);
            float start = Time.time;
            // The window opens in NoGoods.
            Assert.Equal(State.NoGoods, window.CurrentState);
            Button yes = Field<UIButtonPresenter>(window, "_tradingButtonYes").GetButton();
            yes.interactable = true;
            run.Frames(1);
            // Forcing Yes interactable is undone within a frame.
            Assert.False(yes.interactable);
            yes.onClick.Invoke();
            // Clicking Yes anyway, past interactable, starts no trade: the handler itself refuses.
            Assert.Empty(trades);

            run.Until(() => trades.Count == 1, "the customer's patience running out", 100);
            // The customer gives up after about 30 s of scaled game time and the trade fails.
            Assert.InRange(Time.time - start, 29.5f, 30.5f);
            Assert.Equal(TradeResults.Fail, trades[0]);
            Assert.False(window.gameObject.activeSelf);
            // None of the Haze is sold.
            Assert.Equal(10, Shop.GetGoods(Strain("Haze")).Count);
        }
    }

    [Fact]
    public void AStaffMemberSellsOnItsOwnAndAShopThatNoCustomerEntersFor300SecondsSaysSo()
    {
        using (var run = new GameRun())
        using (var quiet = new Posted<CustomersDontEnterTheShopMessage>())
        {
            CashboxController cashbox = Shop.Cashboxes[0];
            List<TradeResults> trades = Trades(cashbox);
            float lastStart = 0f;
            // Keeps the start time of the latest trade, which the 300-second silence is measured
            // from.
            cashbox.Trading.OnTradeStarted += (customer, silent) => lastStart = Time.time;
            var employees = Game.Controller.User.Employees;
            employees.HireEmployee("employee_4");
            // Hires employee_4 and assigns him to the shop, then waits until he stands at the
            // cashbox in selling behaviour.
            Shop.Building.AddEmployee(employees.GetEmployee("employee_4"));
            run.Until(() => cashbox.AssignedStaff.Value != null, "the seller at his cashbox", 600);
            Assert.IsType<GameRolesBehaviourSystem.SellHumanBehaviour>(employees.GetEmployee("employee_4").Human.Behaviour);
            Stock(Shop, "Kush", 10);
            Time.timeScale = 4f;

            run.Until(() => cashbox.Trading.CurrentBehaviour != null, "a trade", 300);
            // With a seller present, trades run as AutoTradingBehaviour, exactly that type.
            Assert.Equal(typeof(AutoTradingBehaviour), cashbox.Trading.CurrentBehaviour.GetType());
            run.Until(() => trades.Count == 1, "the trade's end", 100);
            // An automatic trade lasts about 5 s.
            Assert.InRange(Time.time - lastStart, 4.9f, 5.5f);

            // As the tutorial does, the shop's zone is closed to passers-by.
            MonoSingleton<ViewController>.Instance.CityPresenter.GetBuildingForID("sellhouse_1").GameZone.enabled = false;
            // Waits until no customer is queued or trading.
            run.Until(() => cashbox.Queue.Count == 0 && cashbox.Trading.Customer == null, "the queue's end", 300);
            // Normal speed again, so that the 10-second steps below are measured in plain time.
            Time.timeScale = 1f;
            // Customers on their way before the zone closed may still trade and start the count again.
            while (Time.time < lastStart + 290f)
            {
                // The loop ends within 10 s of passing 290 s after the last trade start, so before
                // 300 no message is expected; the two steps below pass 300.
                EngineLoop.Run(1, 10f);
            }
            Assert.Empty(quiet.All);
            EngineLoop.Run(2, 10f);
            // Exactly one CustomersDontEnterTheShopMessage once 300 s pass without a trade.
            Assert.Single(quiet.All);
        }
    }

    [Fact]
    public void TheMarketSharesFollowTheLevelAndShiftEveryDayAndTheNewsReportsTheBiggestChange()
    {
        using (var run = new GameRun())
        {
            var updates = new List<MarketDemandUpdateType>();
            Game.Controller.User.Demands.MarketDemandsUpdated += updates.Add;
            var time = (GameTimeController)Game.Controller.Time;
            var news = ((Banners.BannersController)Game.Controller.Banners).NewsBanner;
            // At level 1 Kush holds the whole market.
            Assert.Equal("Kush=100", Shares());
            // The time coefficient speeds up game days.
            time.SetTimeScaleCoef(60f);
            run.Seconds(1.5f);
            Assert.Equal(2, Game.Controller.Time.Days.Value);
            // A day passes at level 1 without a demand update.
            Assert.Empty(updates);

            time.SetTimeScaleCoef(1f);
            LevelUp(run, 2);
            Assert.Equal(MarketDemandUpdateType.NewStrainUnlocked, updates.Single());
            // Reaching level 2 unlocks Haze, which is reported as NewStrainUnlocked with shares of
            // 60 and 40.
            Assert.Equal("Kush=60 Haze=40", Shares());
            run.Until(() => news.Shown, "the news", 50);
            // The news names the new strain inside a color tag.
            Assert.Contains("Haze</color>", news.Message);

            time.SetTimeScaleCoef(60f);
            run.Until(() => updates.Count == 2, "a day's shift", 50);
            time.SetTimeScaleCoef(1f);
            Assert.Equal(MarketDemandUpdateType.Daily, updates[1]);
            // A daily shift keeps the shares summing to 100, with none below 0.
            Assert.Equal(100, Game.Controller.User.Demands.MarketDemands.Sum(d => d.MarketShare.Value));
            Assert.All(Game.Controller.User.Demands.MarketDemands, d => Assert.True(d.MarketShare.Value >= 0));
            var biggest = Game.Controller.MarketDemandsJournal.GetAverageMarketShare()
                .Aggregate((max, e) => Math.Abs(e.MarketShareDelta) > Math.Abs(max.MarketShareDelta) ? e : max);
            run.Until(() => news.Shown && news.Message.Contains("over the last day"), "the day's news", 100);
            // The day's news names that strain.
            Assert.Contains(biggest.Strain + "</color>", news.Message);

            LevelUp(run, 3);
            Assert.Equal(MarketDemandUpdateType.Daily, updates[2]);
            // Level 3 is reported as a Daily update, and the shares become exactly 75, 20 and 5
            // with Diesel added.
            Assert.Equal("Kush=75 Haze=20 Diesel=5", Shares());
        }
    }

    [Fact]
    public void EachPasserByDemandsAStrainOfTheMarketInAQuantityOfOneToFive()
    {
        using (var run = new GameRun())
        {
            // Resolved from the dependency container, as the game's code does.
            var users = DependecyInjection.DependencyResolver<IDemandUsersController>.Resolve().GetDemandUsers().ToList();
            Assert.NotEmpty(users);
            Assert.All(users, u => Assert.Same(Strain("Kush"), u.Demand.Strain));

            LevelUp(run, 2);
            // The same passers-by demand Haze too after level 2, so their demands follow the
            // market.
            Assert.Equal(new[] { "Haze", "Kush" }, users.Select(u => u.Demand.Strain.StrainName).Distinct().OrderBy(s => s));
            var factory = DependecyInjection.DependencyResolver<IDemandContextFactory>.Resolve();
            // Fifty contexts made from one demand each have a quantity from 1 to 5 inclusive.
            Assert.All(Enumerable.Range(0, 50).Select(i => factory.CreateDemandContext(users[0].Demand)), c => Assert.InRange(c.Quantity, 1, 5));
        }
    }

    [Fact]
    public void TheWalletPaysForSeedsToTheLastCoinAndRefusesToSpendMoreThanItHolds()
    {
        using (var run = new GameRun())
        using (var updates = new Posted<SoftCurrencyUpdatedMessage>())
        using (var ended = new Posted<MoneyEndedBSMessage>())
        using (var back = new Posted<MoneyIncreasedAfterEndedBSMessage>())
        {
            int refusals = 0;
            Action<Notification> refused = n => refusals++;
            // Counts the refusals a failed purchase posts.
            NotificationCenter.Instance.AddObserver(refused, "SoftCurrencyNotEnoughNotification");
            var planting = Game.Controller.User.Planting;
            Text label = Field<Text>(Game.Controller.InGameHUDController, "_currencyLabel");
            Assert.Equal("350", label.text);

            planting.BuySeed(Strain("Kush"), 5);
            Assert.Equal(300f, Wallet);
            // Five Kush seeds cost 50; the update message carries the signed change, -50.
            Assert.Equal(-50, updates.All.Single().Count);
            Assert.Equal("300", label.text);

            // 31 seeds would cost more than the 300 held, so the purchase is refused whole: no
            // money is taken and the seed count stays 7.
            planting.BuySeed(Strain("Kush"), 31);
            Assert.Equal(300f, Wallet);
            Assert.Equal(7, planting.GetSeed("Kush").Count.Value);
            Assert.Equal(1, refusals);
            // A quantity of 0 is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => Game.Controller.User.Wallet.Buy(Strain("Kush"), 0));

            // 30 seeds cost exactly the remaining 300, so the wallet reaches 0 and
            // MoneyEndedBSMessage is posted once.
            planting.BuySeed(Strain("Kush"), 30);
            Assert.Equal(0f, Wallet);
            Assert.Single(ended.All);
            Assert.Empty(back.All);

            Game.Controller.User.Wallet.Add(1234f);
            // The first income after running out posts MoneyIncreasedAfterEndedBSMessage once.
            Assert.Single(back.All);
            Assert.Equal(1234, updates.All.Last().Count);
            // The label uses N0 grouping, so the expected text is formatted the same way rather
            // than hard-coded.
            Assert.Equal(1234f.ToString("N0"), label.text);
            // Removed so the observer does not outlive this test's run.
            NotificationCenter.Instance.RemoveObserver(refused, "SoftCurrencyNotEnoughNotification");
        }
    }
}
