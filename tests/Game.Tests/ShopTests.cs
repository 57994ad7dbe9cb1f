/*
 * Covers the collection window with its shop and dead-drop tabs, in-app pack purchases, the
 * dead-drop card generator and case opening, item buying and use, and the HUD's windows, all in a
 * running GameRun. Purchases go through NPBinding.Billing, which the tests mark paid with
 * TestOnlySetPaid before tapping buy. Saved state in the State folder under persistentDataPath is
 * edited directly and read back by run.Restart. Holdings snapshots money, seeds, items and bought
 * celebrities into one dictionary, so a reward shows as the difference between two snapshots.
 * Windows are reached through the WindowsPool singleton, and their inner parts are read by field
 * name through Field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Messaging;
using DeadDrop.Models;
using DeadDrop.Static;
using Extensions;
using GameConstants;
using InventorySystem.Models;
using Newtonsoft.Json.Linq;
using NotificationScripts;
using PurchaseSystem;
using RewardSystem;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using static GameConstants.UI.CollectionWindow;
using Object = UnityEngine.Object;
using static Fields;

public class ShopTests
{
    /// <summary>
    /// The consumable pack: once paid, it adds 3 dead-drop cases.
    /// </summary>
    private const string PackId = "com.game.pack_small";

    private static WindowsPool Pool => MonoSingleton<WindowsPool>.Instance;

    private static void Tap(UIButtonPresenter button)
    {
        button.GetButton().onClick.Invoke();
    }

    private static UIButtonPresenter HudButton(string name)
    {
        return Field<UIButtonPresenter>(Object.FindObjectOfType<InGameHUDController>(), name);
    }

    private static CollectionWindowController OpenCollection()
    {
        // Opens the window the way a player does, through the HUD button, then takes its
        // controller from the pool; the cast throws if the pooled controller is of another type.
        Tap(HudButton("_collectionButton"));
        return (CollectionWindowController)Pool.GetWindowControllerByType(WindowType.CollectionWindow);
    }

    private static T In<T>(CollectionWindowController window, Func<T, bool> which) where T : Component
    {
        // The true argument includes inactive children. First throws if no component matches, so a
        // missing card fails the test right there.
        return window.GetPresenter().GetComponentsInChildren<T>(true).First(which);
    }

    private static bool Shown(WindowType type)
    {
        // A window the pool has no controller for counts as not shown instead of throwing.
        return Pool.GetWindowControllerByType(type)?.IsActive() == true;
    }

    private static string AlertText()
    {
        // The message of the first alert window found in the scene.
        return Object.FindObjectOfType<AlertWindowPresenter>().Message;
    }

    /// <summary>Money, seeds and items by name with their counts, and each bought celebrity.</summary>
    private static Dictionary<string, float> Holdings()
    {
        var user = Game.Controller.User;
        // Money, seeds, items and celebrities share one dictionary, keyed by "money", strain name,
        // item type id and human id.
        var holdings = new Dictionary<string, float> { ["money"] = user.Wallet.Currency.Value };
        foreach (var seed in user.Planting.Seeds)
        {
            holdings[seed.Strain.StrainName] = seed.Count.Value;
        }
        foreach (var item in user.Inventory.OwnItems)
        {
            holdings[item.Type.Id] = item.Count.Value;
        }
        foreach (var human in user.Humans.Humans.Where(h => h.Purchased.Value))
        {
            // A bought celebrity counts as 1, so collecting one already owned changes nothing.
            holdings[human.Id] = 1;
        }
        return holdings;
    }

    private static DistributionTable<T> Table<T>(DistributionTable<T> table, params T[] values)
    {
        foreach (T value in values)
        {
            // Each value gets an equal weight of 1. The table is returned for use inline, and the
            // same object can be reused.
            table.AddSlot(1f, value);
        }
        return table;
    }

    [Fact]
    public void APackBoughtInTheShopIsRefusedUnpaidWithTheStoresErrorAndAddsItsCasesOncePaid()
    {
        using (var run = new GameRun())
        {
            var user = Game.Controller.User;
            // The store's products are loaded at start, including the celebrity and the pack.
            Assert.True(user.PurchasesProvider.Loaded.Value);
            Assert.NotNull(user.PurchasesProvider.GetProductInfo("com.game.celebrity_2"));
            ProductInfo pack = user.PurchasesProvider.GetProductInfo(PackId);
            var window = OpenCollection();
            window.OpenShopTab(ShopTabType.DeadDrop);
            var buy = Field<UIButtonPresenter>(In<ShopDeadDropTabPresenter>(window, t => true), "_commonButton");
            var staff = HudButton("_staffButton").GetButton();
            var info = HudButton("_infoButton").GetButton();
            // Disabled beforehand to show that a purchase does not re-enable a button it found
            // off.
            info.interactable = false;

            // A product whose alias has no id does not start a purchase that blocks the HUD.
            new PurchaseHelper().StartBuy(new ProductInfo { Name = new ProductInfo.Alias { Name = "no id" } }, r => { });
            Assert.True(staff.interactable);
            Tap(buy);
            // While a purchase runs, HUD buttons are disabled; 0.5 s later they are restored to
            // their previous states, so info stays off.
            Assert.False(staff.interactable);
            run.Seconds(0.5f);
            Assert.True(staff.interactable);
            Assert.False(info.interactable);
            Assert.Empty(user.DeadDrops.Cases);
            // An unpaid purchase adds no cases and shows the store's error in an alert.
            Assert.Equal("Store unreachable", AlertText());

            using (var bought = new Posted<DeadDropBoughtMessage>())
            {
                NPBinding.Billing.TestOnlySetPaid(PackId);
                Tap(buy);
                run.Seconds(0.5f);
                // The paid pack posts one DeadDropBoughtMessage for 3 cases.
                Assert.Equal(3, bought.All.Single().Count);
            }
            Assert.Equal(3, user.DeadDrops.Cases.Count);
            Assert.All(user.DeadDrops.Cases, c => Assert.True(c.Purchased));
            // The pack is consumable, so it is not recorded as purchased afterwards.
            Assert.False(new PurchaseHelper().IsProductPurchased(pack));
        }
    }

    [Fact]
    public void ACaseOpenedInTheDeadDropTabShowsEachTappedCardsRewardAndTheClosingTapCollectsThemOnce()
    {
        using (var run = new GameRun())
        {
            var drops = Game.Controller.User.DeadDrops;
            var window = OpenCollection();
            window.OpenShopTab(ShopTabType.DeadDrop);
            NPBinding.Billing.TestOnlySetPaid(PackId);
            Tap(Field<UIButtonPresenter>(In<ShopDeadDropTabPresenter>(window, t => true), "_commonButton"));
            run.Seconds(0.5f);
            // The bought cases show as rows in the dead-drop tab.
            window.OpenDeadDropTab();
            var rows = window.GetPresenter().GetComponentsInChildren<DeadDropCaseItemPresenter>(true);
            using (var opened = new Posted<DeadDropCaseOpenedMessage>())
            {
                Tap(rows[0]);
                Tap(rows[1]);
                // Two row taps produce a single opened message, for a purchased case.
                Assert.True(opened.All.Single().IsPurchased);
            }
            var cases = Field<DeadDropCanvasController>(In<CollectionDeadDropTabPresenter>(window, t => true), "_deadDropCanvasController").CaseController;
            // Starts from current holdings and adds each card's reward, to compare after
            // collection.
            var expected = Holdings();
            DeadDropCard[] cards = drops.CurrentCase.Cards;
            for (int i = 0; i < cards.Length; i++)
            {
                string shown = null;
                switch (cards[i])
                {
                    case SoftCurrencyDeadDropCard coins:
                        expected["money"] += coins.Reward.Count;
                        shown = "+" + coins.Reward.Count + "$";
                        break;
                    case SeedDeadDropCard seeds:
                        // A strain not yet held starts from 0.
                        expected[seeds.Reward.Strain.StrainName] = expected.GetValueOrDefault(seeds.Reward.Strain.StrainName) + seeds.Reward.Count;
                        shown = "x" + seeds.Reward.Count;
                        break;
                    case ItemDeadDropCard item:
                        expected[item.Reward.Item.Id] = expected.GetValueOrDefault(item.Reward.Item.Id) + item.Reward.Count;
                        shown = item.Reward.Item.Name;
                        break;
                    case CelebrityDeadDropCard celebrity:
                        expected[celebrity.Reward.HumanId] = 1;
                        shown = celebrity.Reward.Human.DisplayName;
                        break;
                }
                // The start animators are tapped in reverse, so card i belongs to animator 3 - i.
                Field<List<Animator>>(cases, "_startCardsAnimators")[3 - i].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                // Each wait is 2 s, except 0.7 s after the second card.
                run.Seconds(i == 1 ? 0.7f : 2f);
                Transform front = Field<List<Animator>>(cases, "_showCardsAnimators")[i].GetComponent<ICardPresenter>().FrontImage;
                // The front of each shown card must carry its reward's text: coins as "+N$", seeds
                // as "xN", an item's name, a celebrity's display name.
                Assert.Contains(shown, front.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text));
            }
            for (int i = 0; i < 2; i++)
            {
                // A touch at the screen centre, began then ended a frame apart, with 250 ms of
                // real time before the next frame.
                Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(960, 540) });
                run.Frames(1);
                Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(960, 540) });
                run.Frames(1);
                System.Threading.Thread.Sleep(250);
                run.Frames(1);
                // Both closing taps leave exactly the expected holdings, so rewards are collected
                // once; the case is gone and 2 of the 3 remain.
                Assert.Equal(expected, Holdings());
                Assert.Null(drops.CurrentCase);
                Assert.Equal(2, drops.Cases.Count);
            }
            Tap(rows[1]);
            // With the case closed, another row can be opened.
            Assert.Same(rows[1].SuitCase, drops.CurrentCase);
        }
    }

    [Fact]
    public void ACaseLeftOpenIsShownWithItsCardsAfterAQuitAndRestartAndBlocksTheTabUntilItsClosingTapCollectsItOnce()
    {
        using (var run = new GameRun())
        {
            var drops = Game.Controller.User.DeadDrops;
            drops.AddSuitCases(2);
            var window = OpenCollection();
            window.OpenDeadDropTab();
            Tap(window.GetPresenter().GetComponentInChildren<DeadDropCaseItemPresenter>(true));
            // Records the cards as text so they can be compared after the restart.
            var cards = drops.CurrentCase.Cards.Select(c => c.ToString()).ToList();
            EngineLoop.Quit();

            run.Restart();
            drops = Game.Controller.User.DeadDrops;
            // The open case and its cards come back unchanged after quitting and restarting.
            Assert.Equal(cards, drops.CurrentCase.Cards.Select(c => c.ToString()));
            window = OpenCollection();
            window.OpenDeadDropTab();
            var canvas = Field<DeadDropCanvasController>(In<CollectionDeadDropTabPresenter>(window, t => true), "_deadDropCanvasController");
            // All four cards are shown at once, and the blocker covers the tab.
            Assert.Equal(4, Field<List<Animator>>(canvas.CaseController, "_showCardsAnimators").Count(c => c.gameObject.activeSelf));
            Assert.True(Field<GameObject>(canvas, "_blocker").activeSelf);
            run.Seconds(1);
            var before = Holdings();
            Dictionary<string, float> collected = null;
            for (int i = 0; i < 2; i++)
            {
                run.Touch(new Vector2(960, 540), new Vector2(960, 540));
                System.Threading.Thread.Sleep(250);
                run.Frames(1);
                // The first tap's snapshot is kept; the second tap must leave it unchanged.
                collected = collected ?? Holdings();
                Assert.Equal(collected, Holdings());
            }
            // The case did pay something.
            Assert.NotEqual(before, collected);
            // Collecting lifts the blocker, so the next row can be opened.
            Assert.False(Field<GameObject>(canvas, "_blocker").activeSelf);
            var row = window.GetPresenter().GetComponentInChildren<DeadDropCaseItemPresenter>(true);
            Tap(row);
            Assert.Same(row.SuitCase, drops.CurrentCase);
        }
    }

    [Fact]
    public void TheGeneratorDealsACardPerSlotCommonFirstFallsBackToCoinsAndKeepsCelebritiesToRareSlots()
    {
        using (new GameRun())
        {
            var drops = Game.Controller.User.DeadDrops;
            var data = Game.Controller.StaticData.DeadDropData;
            // Four cases: two for the default deal, one for the celebrity deal, one for the
            // failing deal.
            drops.AddSuitCases(4);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(drops.OpenCase(drops.Cases[0]));
                DeadDropCard[] cards = drops.CurrentCase.Cards;
                // The first three cards are common, the fourth is not, and at most one card is
                // coins.
                Assert.Equal(new[] { Rarity.Common, Rarity.Common, Rarity.Common }, cards.Take(3).Select(c => c.Rarity));
                Assert.NotEqual(Rarity.Common, cards[3].Rarity);
                Assert.True(cards.Count(c => c.BonusType == DeadDropCardBonusType.SoftCurrency) <= 1);
                drops.CloseCurrentCase();
            }

            var unbought = Game.Controller.User.Humans.Humans
                .Where(h => h.Type.Recognition == HumanCharacteristic.Recognition.Celebrity && !h.Purchased.Value).Select(h => h.Id).OrderBy(id => id).ToList();
            var rare = new DistributionTable<Rarity>();
            // One Rare-only table used for every entry, so each of those slots is Rare.
            data.RarityDistributions = new List<DistributionTable<Rarity>> { Table(rare, Rarity.Rare), rare, rare };
            data.BonusDistributions[Rarity.Rare] = (UniqueHitsDistributionTable<DeadDropCardBonusType>)Table(
                new UniqueHitsDistributionTable<DeadDropCardBonusType>(), DeadDropCardBonusType.Celebrity);
            Assert.True(drops.OpenCase(drops.Cases[0]));
            DeadDropCard[] dealt = drops.CurrentCase.Cards;
            // Coins fill the slots that no unbought celebrity can take. With two unbought, the
            // first card is coins.
            Assert.Equal(3 - unbought.Count, dealt.TakeWhile(c => c.BonusType == DeadDropCardBonusType.SoftCurrency).Count());
            // Each unbought celebrity is dealt exactly once.
            Assert.Equal(unbought, dealt.OfType<CelebrityDeadDropCard>().Select(c => c.Reward.HumanId).OrderBy(id => id));
            drops.CloseCurrentCase();

            data.BonusDistributions[Rarity.Common] = data.BonusDistributions[Rarity.Rare];
            data.RarityDistributions = new List<DistributionTable<Rarity>> { Table(new DistributionTable<Rarity>(), Rarity.Common) };
            // With only celebrities possible in a common slot, the open fails with
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => drops.OpenCase(drops.Cases[0]));
            Assert.Single(drops.Cases);
            // The failed open keeps its case (one left of four) and leaves no current case.
            Assert.Null(drops.CurrentCase);
        }
    }

    [Fact]
    public void APackPurchaseLeftUnfinishedIsRestoredAtTheNextStartOnlyIfTheStoreRecordedItPaid()
    {
        using (var run = new GameRun())
        {
            string folder = Path.Combine(Application.persistentDataPath, "State");
            string paid = Path.Combine(folder, "consumableData.json");
            // Saves first so that gamestate.json exists to edit.
            Game.SaveState();
            var state = JObject.Parse(File.ReadAllText(Path.Combine(folder, "gamestate.json")));
            // Marks both the pack and a celebrity purchase as unfinished.
            state["User"]["Purchases"]["NonFinishedPurchaseIDs"] = new JArray(PackId, "com.game.celebrity_2");
            File.WriteAllText(Path.Combine(folder, "gamestate.json"), state.ToString());
            // The store's paid record lists only the pack.
            File.WriteAllText(paid, "[\"" + PackId + "\"]");

            run.Restart();
            Assert.Equal(3, Game.Controller.User.DeadDrops.Cases.Count);
            Assert.False(Game.Controller.User.Humans.GetHuman("celebrity_2").Purchased.Value);
            // At restart, only the pack recorded as paid is restored, as 3 cases, and the paid
            // record is emptied.
            Assert.Equal(0, new FileInfo(paid).Length);

            Game.SaveState();
            run.Restart();
            // A second restart adds nothing more: still 3 cases.
            Assert.Equal(3, Game.Controller.User.DeadDrops.Cases.Count);
        }
    }

    [Fact]
    public void TheHudOpensTheCollectionWhichBlocksZoomAndBannersAndHidesOnlyWhileInteractive()
    {
        using (new GameRun())
        {
            var window = OpenCollection();
            Assert.True(window.IsActive());
            Assert.True(ViewController.Instance.IsBannersBlocked.Value);
            // While the collection is open, banners are blocked and camera zoom is off.
            Assert.False(Field<bool>(Game.Controller.Camera, "_isZoomEnabled"));
            window.OpenShopTab(ShopTabType.Outfits);
            Assert.Equal(TabType.Shop, window.CurrentTab.Value);
            Assert.Equal(ShopTabType.Outfits, window.CurrentShopTab.Value);
            window.OpenCollectionTab(CollectionTabType.Items);
            Assert.Equal(TabType.Collection, window.CurrentTab.Value);
            Assert.Equal(CollectionTabType.Items, window.CurrentCollectionTab.Value);

            window.GetPresenter().IsInteractive.Set(false);
            GameRun.Close(window.GetPresenter());
            // A close has no effect while the presenter is not interactive.
            Assert.True(window.IsActive());
            window.GetPresenter().IsInteractive.Set(true);
            GameRun.Close(window.GetPresenter());
            Assert.False(window.IsActive());
            Assert.False(ViewController.Instance.IsBannersBlocked.Value);
            // Closing lifts the banner block and turns zoom back on.
            Assert.True(Field<bool>(Game.Controller.Camera, "_isZoomEnabled"));

            NotificationCenter.Instance.PostNotification("HandleOpenShopInCollectionWindow", new Notification(this));
            Assert.True(window.IsActive());
            Assert.Equal(TabType.Shop, window.CurrentTab.Value);
            // The notification reopens the collection on the shop's seeds tab.
            Assert.Equal(ShopTabType.Seeds, window.CurrentShopTab.Value);
        }
    }

    [Fact]
    public void EachWindowThatTheHudOrTheCollectionOpensClosesByItsCloseButton()
    {
        using (new GameRun())
        {
            Tap(HudButton("_questsButton"));
            Assert.True(Shown(WindowType.QuestWindow));
            // Each window is closed through GameRun.Close and must be gone from the pool
            // afterwards.
            GameRun.Close(Object.FindObjectOfType<QuestWindowPresenter>());
            Assert.False(Shown(WindowType.QuestWindow));
            Tap(HudButton("_infoButton"));
            Assert.True(Shown(WindowType.InfoWindow));
            GameRun.Close(Object.FindObjectOfType<InfoWindowPresenter>());
            Assert.False(Shown(WindowType.InfoWindow));

            var window = OpenCollection();
            window.OpenShopTab(ShopTabType.Seeds);
            // A seed card opens from the Kush entry of the seeds tab.
            Tap(In<SeedItemPresenter>(window, i => i.PlantStrainInfo?.StrainName == "Kush"));
            Assert.True(Shown(WindowType.SeedCardWindow));
            GameRun.Close(Object.FindObjectOfType<SeedCardWindowPresenter>());
            Assert.False(Shown(WindowType.SeedCardWindow));
            window.OpenShopTab(ShopTabType.Outfits);
            Tap(In<ItemsItemPresenter>(window, i => i.BuyableItem?.Type.Id == "item_cap"));
            Assert.True(Shown(WindowType.ItemCardWindow));
            GameRun.Close(Object.FindObjectOfType<ItemCardWindowPresenter>());
            Assert.False(Shown(WindowType.ItemCardWindow));
            window.OpenCollectionTab(CollectionTabType.Specials);
            // A celebrity card opens from celebrity_2 in the specials tab.
            Tap(In<CelebrityItemPresenter>(window, e => e.Human?.Id == "celebrity_2"));
            Assert.True(Shown(WindowType.CardWindow));
            GameRun.Close(Object.FindObjectOfType<CardWindowPresenter>());
            Assert.False(Shown(WindowType.CardWindow));
            GameRun.Close(window.GetPresenter());
            Assert.False(window.IsActive());
        }
    }

    [Fact]
    public void AnItemCardFromTheShopBuysOneCommonItemForItsPriceUnlessLockedOrUnaffordable()
    {
        using (new GameRun())
        {
            var user = Game.Controller.User;
            // A price node run before the collection window exists sets the price, and its restore
            // run puts the old one back.
            new ChangeItemPrice { ItemKey = "item_cap", ItemContextKey = "cap_price", Price = 0 }.Start();
            // The node sets the price in the item type.
            Assert.Equal(0, user.Inventory.GetItemType("item_cap").Price);
            new ChangeItemPrice { ItemKey = "item_cap", ItemContextKey = "cap_price", IsReadFromContext = true }.Start();
            var window = OpenCollection();
            window.OpenShopTab(ShopTabType.Outfits);
            Tap(In<ItemsItemPresenter>(window, i => i.BuyableItem?.Type.Id == "item_cap"));
            Assert.True(Shown(WindowType.ItemCardWindow));
            var buy = Field<UIButtonPresenter>(Object.FindObjectOfType<ItemCardWindowPresenter>(), "_buyButton");
            using (var bought = new Posted<ItemBoughtMessage>())
            {
                Tap(buy);
                // The cap is an outfit, and one ItemBoughtMessage reports that.
                Assert.Equal(ItemBoughtMessage.eType.Outfit, bought.All.Single().Type);
            }
            var cap = user.Inventory.GetItemType("item_cap");
            // The restored price is paid: 350 less the cap leaves 320.
            Assert.Equal(320f, user.Wallet.Currency.Value);
            Assert.Equal(1, user.Inventory.GetItem(cap).Count.Value);
            // One cap owned, and buying it clears its new flag.
            Assert.False(cap.IsNew.Value);
            // The shop offers only common items.
            Assert.DoesNotContain(user.Inventory.BuyableItems, b => b.Type.Rarity != Rarity.Common);

            GameRun.Close(Object.FindObjectOfType<ItemCardWindowPresenter>());
            window.OpenShopTab(ShopTabType.Items);
            Tap(In<ItemsItemPresenter>(window, i => i.BuyableItem?.Type.Id == "item_bat"));
            // Tapping item_bat opens no card, since the item is locked.
            Assert.False(Shown(WindowType.ItemCardWindow));

            // Leaves 60 in the wallet.
            Assert.True(user.Wallet.TrySubtract(260f));
            window.OpenShopTab(ShopTabType.Equipment);
            Tap(In<ItemsItemPresenter>(window, i => i.BuyableItem?.Type.Id == "item_lamp"));
            Tap(buy);
            Assert.Equal(60f, user.Wallet.Currency.Value);
            // The lamp is not bought and the money stays at 60.
            Assert.Null(user.Inventory.GetItem(user.Inventory.GetItemType("item_lamp")));
        }
    }
    [Fact]
    public void AnItemUsedFromTheInventoryGoesToTheSlotThatOpenedItAndATimedOneIsReplacedOnlyOnConfirmation()
    {
        using (new GameRun())
        {
            var inventory = Game.Controller.User.Inventory;
            var fan = inventory.GetItemType("item_fan");
            // Two fans, so one is left after the first use.
            inventory.Add(fan, 2);
            var building = new BuildingInfoWindowController();
            building.Init(ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1"));
            Pool.ShowWindow(building);
            // The building's first unlocked slot; tapping it opens the inventory for that slot.
            var slot = Field<BuildingLevelItemPresenter[]>(Object.FindObjectOfType<BuildingInfoWindowPresenter>(), "_unlockedContents")[0].ItemButton;
            Tap(slot);
            Assert.True(Shown(WindowType.InventoryWindow));
            var window = Object.FindObjectOfType<InventoryWindowPresenter>();
            var use = Field<UIButtonPresenter>(window.UsePanelPresenter, "_button");
            var fans = window.GetComponentsInChildren<InventorySlotButtonPresenter>(true).First(s => s.Item?.Type == fan);

            Tap(fans);
            Tap(use);
            AppliedItem first = slot.Item;
            Assert.Same(fan, first.Type);
            Assert.Equal(1, inventory.GetItem(fan).Count.Value);
            // Using the fan fills the slot that opened the inventory, takes one from the stack and
            // adds the item to the building.
            Assert.Contains(first, Game.Controller.City.GetBuilding("growhouse_1").Items);

            Tap(use);
            Assert.Same(first, slot.Item);
            // Using again on the filled slot waits for confirmation: nothing changes yet.
            Assert.Equal(1, inventory.GetItem(fan).Count.Value);
            // The alert's second button confirms; a new fan replaces the old one and the last fan
            // is used.
            Object.FindObjectOfType<AlertWindowPresenter>().OnButton2Clicked();
            Assert.NotSame(first, slot.Item);
            Assert.Equal(0, inventory.GetItem(fan).Count.Value);
        }
    }

    [Fact]
    public void AFoundItemShowsInTheCollectionAsNewUntilItsCardIsOpened()
    {
        using (var run = new GameRun())
        {
            var chain = Game.Controller.User.Inventory.GetItemType("item_chain");
            var window = OpenCollection();
            window.OpenCollectionTab(CollectionTabType.Outfits);
            var outfits = In<CollectionItemsPresenter>(window, p => p.name == "_outfitSubtab");
            var counter = Field<UILabelPresenter>(outfits, "_counters");
            // Outfits found over outfits total; none found yet.
            Assert.Equal("0/1", counter.GetText());

            Input.SetKey(KeyCode.O, true);
            run.Frames(1);
            // Holding O for one frame finds item_chain.
            Input.SetKey(KeyCode.O, false);
            Assert.True(chain.IsNew.Value);
            Assert.True(outfits.IsBadgeShow.Value);
            // The found item is new, the subtab shows its badge, and the counter reads 1/1.
            Assert.Equal("1/1", counter.GetText());

            Tap(In<ItemCollectionElementPresenter>(window, e => e.isActiveAndEnabled));
            Assert.True(Shown(WindowType.ItemCardWindow));
            Assert.False(chain.IsNew.Value);
            // Opening its card clears the new flag and the badge.
            Assert.False(outfits.IsBadgeShow.Value);
        }
    }

    [Fact]
    public void RestoreFromTheInfoWindowAsksTheStoreOnceAndSaysItFoundNothing()
    {
        using (var run = new GameRun())
        {
            int asked = 0;
            Action<BillingTransaction[], string> count = (t, e) => asked++;
            // Counts the store's transaction-info replies.
            Billing.DidReceiveTransactionInfoEvent += count;
            try
            {
                Tap(HudButton("_infoButton"));
                var restore = Field<UnityEngine.UI.Button>(Object.FindObjectOfType<InfoWindowPresenter>(), "_restore");
                restore.onClick.Invoke();
                restore.onClick.Invoke();
                run.Seconds(0.5f);
            }
            finally
            {
                // Unsubscribed in finally, so the static event keeps no handler from this run even
                // if a step throws.
                Billing.DidReceiveTransactionInfoEvent -= count;
            }
            // Two taps on Restore send a single request to the store.
            Assert.Equal(1, asked);
            Assert.Equal("Failed to restore purchases!\n", AlertText());
        }
    }

    [Fact]
    public void TheCelebritiesCheatOffTheDeviceActivatesAtOnce()
    {
        using (new GameRun())
        {
            int activated = 0;
            NotificationCenter.Instance.AddObserver(n => activated++, "CelebritiesCheatActivatedNotification", true);
            OpenCollection().GetPresenter().StartCheckCelebritiesCheat(1);
            // The cheat check activates at once, posting one notification.
            Assert.Equal(1, activated);
        }
    }

    [Fact]
    public void ACelebrityTappedInTheCollectionOpensItsCard()
    {
        using (new GameRun())
        {
            var window = OpenCollection();
            window.OpenCollectionTab(CollectionTabType.Specials);
            // The first entry with a human opens the celebrity card window.
            Tap(In<CelebrityItemPresenter>(window, i => i.Human != null));
            Assert.True(Shown(WindowType.CardWindow));
        }
    }
}
