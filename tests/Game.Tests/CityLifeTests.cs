/*
 * Tests of the city game: pathfinding on the city graph and on small hand-built graphs, citizens
 * and celebrities spawned, walked and retired, the game calendar, weighted random tables, text
 * formatting, buffs, service lookup and layered contexts, the market journal, behaviour trees and
 * dragging humans by touch. Tests that need the running game open a GameRun in a using block, move
 * it on with Frames, Seconds or Until, and reach its objects through Game.Controller and
 * ViewController.Instance. The others build their objects directly. The helpers at the end
 * simulate a long-press drag, run a composite node once, wire graphs and log behaviour-tree ticks
 * and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Behaviour;
using Core.Data;
using DependecyInjection;
using GameConstants;
using GameRolesBehaviourSystem;
using PathfindingSystem;
using PathfindingSystem.Hierarchical;
using UnityEngine;
using Xunit;

public class CityLifeTests
{
    /// <summary>
    /// Expression-bodied, so it is read anew on each use and always gives the pool of the game that
    /// is running at that moment.
    /// </summary>
    private static HumanPoolPresenter Pool => ViewController.Instance.HumanPoolPresenter;

    [Fact]
    public void TheCityGraphLeadsFromASpawnPointAlongTheStreetToADoor()
    {
        using (new GameRun())
        {
            var paths = Game.Controller.City.CityPathfindingSystem;
            // The start is the node nearest a spawn point at x = -24 on the street; the goal is
            // the node nearest a point beside a building.
            Path path = paths.GetPath(paths.GetClosestNode(new Vector3(-24, 0, 0)), paths.GetClosestNode(new Vector3(20, 0, 4)));

            // The path ends at a door off the street at (21, 0, 3); every node before it stays on
            // the z = 0 street and x only grows along the path, so the walk goes east without
            // turning back.
            Assert.Equal(new Vector3(21, 0, 3), path.FinishNode.WorldPosition);
            Assert.Equal(new Vector3(-24, 0, 0), path[0].WorldPosition);
            Assert.All(path.PathNodes.Take(path.Count - 1), n => Assert.Equal(0f, n.WorldPosition.z));
            Assert.Equal(path.PathNodes.OrderBy(n => n.WorldPosition.x), path.PathNodes);
        }
    }

    [Fact]
    public void AStarTakesTheCheapestRouteAndFindsNoneWhereTheGraphIsCut()
    {
        var graph = new Graph();
        Node a = Add(graph, 0, 0), b = Add(graph, 1, 1), c = Add(graph, 1, -1), d = Add(graph, 2, 0);
        // Two routes from a to d: through b costs 10 + 10 = 20, through c costs 3 + 30 = 33, so
        // the cheaper first step through c must lose.
        Link(graph, a, b, 10);
        Link(graph, b, d, 10);
        Link(graph, a, c, 3);
        Link(graph, c, d, 30);

        // The length out-parameter is the summed link cost of the path found, 20 here.
        Node[] path = new Pathfinder().PathfindAstar(graph, a, d, new ManhattanDistanceHeuristic(d), out int length);
        Assert.Equal(new[] { a, b, d }, path);
        Assert.Equal(20, length);

        // A cost-1 link from a to a node with no way out is the cheapest first step, yet the route
        // stays a, b, d.
        Node deadEnd = Add(graph, 2, 1);
        Link(graph, a, deadEnd, 1);
        Assert.Equal(new[] { a, b, d }, new Pathfinder().PathfindAstar(graph, a, d, new ManhattanDistanceHeuristic(d), out length));

        // Cutting every link into d and adding links back to a forms cycles, so the search has to
        // end on a cyclic graph with no route; it gives an empty array and int.MaxValue as the
        // length.
        graph.Connections.RemoveAll(l => l.ToNode == d);
        Link(graph, b, a, 1);
        Link(graph, c, a, 1);
        Assert.Empty(new Pathfinder().PathfindAstar(graph, a, d, new ManhattanDistanceHeuristic(d), out length));
        Assert.Equal(int.MaxValue, length);
    }

    [Fact]
    public void CitizensSpawnWalkFromCrossingToCrossingAndLeaveAtAnEndPoint()
    {
        using (var run = new GameRun())
        {
            run.Seconds(2);
            var citizens = Pool.GetActiveCustomers();
            // At least three citizens after two seconds, and no more than the configured count
            // plus one; each has its own Id.
            Assert.InRange(citizens.Count, 3, Game.Controller.StaticData.Humans.GeneratedCitizensCount + 1);
            Assert.Equal(citizens.Count, citizens.Select(c => c.Controller.Id).Distinct().Count());
            HumanPresenter walker = citizens.First(c => c.HumanMovementComponent.IsMoving.Value);
            Vector3 before = walker.Controller.Position.Value;
            run.Frames(1);
            // One frame moves a walking citizen by a small but nonzero step, and the presenter's
            // transform follows the controller's position.
            Assert.InRange(Vector3.Distance(before, walker.Controller.Position.Value), 0.001f, 0.17f);
            Assert.Equal(walker.Controller.Position.Value, walker.transform.position);

            var lives = citizens.ToDictionary(c => c, c => c.Controller.LifePoint.Value);
            // Some citizen must lose life points within the limit; the assertion below requires a
            // loss of exactly 10 for at least one.
            run.Until(() => citizens.Any(c => c.Controller.LifePoint.Value < lives[c]), "a crossing", 300);
            Assert.Contains(citizens, c => c.Controller.LifePoint.Value == lives[c] - 10);
            // With no life left, each citizen should head for an end point and leave the pool.
            citizens.ForEach(c => c.Controller.SetLifePoint(0));
            var last = new Dictionary<HumanPresenter, Vector3>();
            run.Until(() =>
            {
                // Positions are stored only while a citizen is active, so last keeps its final
                // position before it left the pool.
                citizens.Where(Pool.IsHumanActivated).ToList().ForEach(c => last[c] = c.Controller.Position.Value);
                return citizens.Any(c => !Pool.IsHumanActivated(c));
            }, "a citizen's end", 600);
            // The citizen that left had its last x at ±24, rounded to one decimal place: the same
            // end of the street as the spawn point at x = -24.
            Assert.Equal(24f, Mathf.Abs(last[citizens.First(c => !Pool.IsHumanActivated(c))].x), 1);
        }
    }

    [Fact]
    public void AStoppedSpawnerLeavesNoCitizenBehind()
    {
        using (var run = new GameRun())
        {
            var spawner = ViewController.Instance.SpawnController;
            // Stop, Start, Stop within one frame: whatever the Start spawned must be gone a second
            // later.
            spawner.Stop();
            spawner.Start();
            spawner.Stop();
            run.Seconds(1);
            Assert.Empty(Pool.GetActiveCustomers());
        }
    }

    [Fact]
    public void ACitizenBackFromThePoolWalksAgain()
    {
        using (var run = new GameRun())
        {
            run.Seconds(2);
            HumanPresenter walker = Pool.GetActiveCustomers().First(c => c.HumanMovementComponent.IsMoving.Value);
            Pool.DeactivateHuman(walker);
            Pool.ActivateHuman(walker);
            // SpawnCitizen is private, so reflection calls it, giving the reactivated citizen the
            // spawner's own setup before the walk is checked.
            typeof(HumanSpawnController).GetMethod("SpawnCitizen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ViewController.Instance.SpawnController, new object[] { walker });
            Vector3 before = walker.Controller.Position.Value;
            run.Seconds(2);
            Assert.NotEqual(before, walker.Controller.Position.Value);
        }
    }

    [Fact]
    public void ASpawnerStartsWhenThePoolHasTooFewCitizensForTheCity()
    {
        using (new GameRun())
        {
            var spawner = ViewController.Instance.SpawnController;
            spawner.Stop();
            // With the target raised to 1000, Start alone must fill the pool: no frame runs before
            // the assertion.
            Game.Controller.StaticData.Humans.GeneratedCitizensCount = 1000;
            spawner.Start();
            Assert.NotEmpty(Pool.GetActiveCustomers());
            spawner.Stop();
        }
    }

    [Fact]
    public void TheCalendarCountsDaysWeeksAndMonthsFromGameTimeAndHoldsWhilePaused()
    {
        using (var run = new GameRun())
        {
            var time = (GameTimeController)Game.Controller.Time;
            // The calendar starts at day 1; a coefficient of 60 * 7 makes game time run fast
            // enough for weeks to pass within the wait.
            Assert.Equal(1, time.Days.Value);
            time.SetTimeScaleCoef(60 * 7);
            run.Until(() => time.Weeks.Value == 2, "a week later", 20);
            // When week 2 begins the day is 8, so a week is seven days counted from day 1, still
            // in month 1.
            Assert.Equal((8, 1), (time.Days.Value, time.Months.Value));
            run.Until(() => time.Months.Value == 2, "a month later", 50);
            // At month 2 the day and week counters restart at 1.
            Assert.Equal((1, 1), (time.Days.Value, time.Weeks.Value));

            // While the application is paused, two seconds of frames must not move RealSeconds.
            EngineLoop.SendApplicationPause(true);
            int seconds = time.RealSeconds.Value;
            run.Seconds(2);
            Assert.Equal(seconds, time.RealSeconds.Value);
        }
    }

    [Fact]
    public void RandomTablesHitByWeightOnceEachOrEvenly()
    {
        var table = new DistributionTable();
        // An empty table answers -1 for any hit.
        Assert.Equal(-1, table.Hit(0.5f));
        table.AddSlot(1);
        table.AddSlot(3);
        // Weights 1 and 3 make 4 in all: slot 0 takes [0, 0.25) and slot 1 takes [0.25, 1), so 0.2
        // hits slot 0 and 0.3 and 0.9999 hit slot 1.
        Assert.Equal(0, table.Hit(0.2f));
        Assert.Equal(1, table.Hit(0.3f));
        Assert.Equal(1, table.Hit(0.9999f));
        // With slot 1 weighted 0, only slot 0 is left, so even 0.9 lands there.
        table.UpdateSlot(1, 0);
        Assert.Equal(0, table.Hit(0.9f));

        var data = new DistributionTable<string>();
        data.AddSlot(1, "a");
        data.AddSlot(1, "b");
        // A table that carries data refuses a slot added without data.
        Assert.Throws<NotSupportedException>(() => data.AddSlot(1));
        // The callback filters slots: a hit at 0 would land on "a", but only "b" passes, so "b" is
        // returned.
        data.ConditionCheckCallback = v => v == "b";
        Assert.Equal("b", data.DataHit(0f));

        var unique = new UniqueHitsDistributionTable<string>();
        unique.AddSlot(1, "a");
        unique.AddSlot(1, "b");
        // A unique table gives each slot once; when both are used it has none left and DataHit
        // gives null until ResetHitsMap.
        Assert.Equal(new[] { "a", "b" }, new[] { unique.DataHit(), unique.DataHit() }.OrderBy(v => v));
        Assert.False(unique.HasAvailableSlots());
        Assert.Null(unique.DataHit());
        unique.ResetHitsMap();
        Assert.True(unique.HasAvailableSlots());
        unique.Clear();
        Assert.Equal(0, unique.SlotsCount);

        var uniform = new UniformDistributionTable<string>();
        uniform.AddSlot(100, "a");
        uniform.AddSlot(1, "b");
        // Weights of 100 and 1 do not bias this table: 0.5 picks "b" as with two equal halves, and
        // the last call with 0 also gives "b", so the result depends on earlier hits and not only
        // on the number passed.
        Assert.Equal(new[] { "a", "b", "a", "b" }, new[] { 0f, 0.5f, 0f, 0f }.Select(uniform.DataHit));
    }

    [Fact]
    public void TheGameDrawsDemandQuantitiesFromItsTable()
    {
        using (new GameRun())
        {
            var table = Game.Controller.StaticData.Demands.DemandQuantityDistribution;
            // The game's table must draw one of the quantities 1 to 5.
            Assert.Contains(table.DataHit(), new[] { 1, 2, 3, 4, 5 });
        }
    }

    [Theory]
    [InlineData(7f, true, "7s")]
    [InlineData(307f, true, "5m 07s")]
    [InlineData(59.9f, true, "59s")]
    [InlineData(3600f, false, "1h ")]
    [InlineData(0f, false, "")]
    [InlineData(0f, true, "0s")]
    [InlineData(3 * 3600 + 42 * 60 + 5, true, "3h 42m 05s")]
    [InlineData(11 * 86400 + 5, true, "11d ")]
    [InlineData(2 * 86400 + 3600 + 61, true, "2d 1h 1m ")]
    public void TimeToStringShowsTheLargestUnitsAndDropsSecondsOnceThereAreDays(float seconds, bool zeroSeconds, string text)
    {
        // The cases show the rules: seconds are zero-padded after minutes (307 gives "5m 07s"),
        // fractions are dropped (59.9 gives "59s"), zero parts are left out, every part is
        // followed by a space except seconds, zero seconds appear only when asked, and seconds go
        // once days are shown.
        Assert.Equal(text, Formating.TimeToString(seconds, zeroSeconds));
        // The TimeSpan overload is given the whole seconds and must produce the same text.
        Assert.Equal(text, Formating.TimeToString(TimeSpan.FromSeconds((int)seconds), zeroSeconds));
    }

    [Fact]
    public void MoneyIsShownRoundedWithGroupSeparators()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The invariant culture fixes the group separator to a comma; the finally block restores
        // the thread's culture whatever the outcome.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
            // 1234.6 is rounded to 1235 before grouping.
            Assert.Equal("1,235", Formating.MoneyToString(1234.6f));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void BuffsAddAShareOrAnAmountAndReportChanges()
    {
        var buffs = new Buffs();
        int changes = 0;
        buffs.Changed += () => changes++;
        float price = 100;
        // Without the buff, TryAffectValue answers false.
        Assert.False(buffs.TryAffectValue(BuffTypes.Item_GrowSpeedBuff, ref price));
        buffs[BuffTypes.Item_GrowSpeedBuff] = 0.2f;
        buffs[BuffTypes.Item_GrowSpeedBuff] = 0.200001f;
        Assert.True(buffs.TryAffectValue(BuffTypes.Item_GrowSpeedBuff, ref price));
        // A value of 0.2 used as a share turns 100 into 100 * 1.2 = 120.
        Assert.Equal(120f, price, 3);
        Assert.True(buffs.TryAffectValue(BuffTypes.Item_GrowSpeedBuff, ref price, false));
        // With false it is added as an amount instead: 120 + 0.2 = 120.2.
        Assert.Equal(120.2f, price, 3);
        int whole = 10;
        buffs.TryAffectValue(BuffTypes.Item_GrowSpeedBuff, ref whole);
        // The int overload applies the same share: 10 becomes 12.
        Assert.Equal(12, whole);

        var other = new Buffs(new Dictionary<BuffTypes, float> { { BuffTypes.Item_SaleBonus, 1 } });
        // With false the other set is merged, giving two buff types; the default call then leaves
        // only the other set's type.
        buffs.Update(other, false);
        Assert.Equal(2, buffs.Count);
        buffs.Update(other);
        Assert.Equal(new[] { BuffTypes.Item_SaleBonus }, buffs.Types);
        // The four changes above raise Changed three times in all.
        Assert.Equal(3, changes);
    }

    [Fact]
    public void TheGameRegistersItsServicesAndContextsLookUpTheirOwnLayerFirst()
    {
        using (new GameRun())
        {
            Assert.Same(Game.Controller.Time, DependencyResolver<IGameTime>.Resolve());
        }
        // Unregister removes the game's registration, after which Resolve gives null.
        DependencyResolver<IGameTime>.Unregister();
        Assert.Null(DependencyResolver<IGameTime>.Resolve());

        var inner = new DynamicContext();
        inner.Set("a", "inner a");
        inner.Set("b", "inner b");
        inner.Set("n", 5);
        var composed = new ComposedContext();
        composed.Add(inner);
        composed.Set("a", "own a");
        composed.Set("b", null);
        // The composed context's own value wins for "a"; its own null for "b" falls through to the
        // inner layer.
        Assert.Equal(("own a", "inner b"), (composed.Evaluate<string>("a"), composed.Evaluate("b")));
        Assert.False(composed.Contains("c"));
        Assert.Null(composed.Evaluate<string>("c"));
        Assert.Equal(5, composed.Evaluate<int>("n"));
        // As returns the layer of the requested type.
        Assert.Same(inner, composed.As<DynamicContext>());
    }

    [Fact]
    public void TheMarketJournalKeepsTheLatestShareChangePerStrainInTimeOrder()
    {
        using (var run = new GameRun())
        {
            var demand = (MarketDemand)Game.Controller.User.Demands.MarketDemands[0];
            var journal = Game.Controller.MarketDemandsJournal;
            int start = Game.Controller.Time.RealSeconds.Value;
            // Two changes to the same demand three seconds apart; the journal keeps only the
            // second.
            demand.SetMarketShare(demand.MarketShare.Value + 5, false);
            run.Seconds(3);
            demand.SetMarketShare(demand.MarketShare.Value + 2, false);
            int now = Game.Controller.Time.RealSeconds.Value;

            // The single entry has the later time stamp and only the later delta, 2, not the sum
            // 7.
            var entry = Assert.Single(journal.GetEntriesInRange(start, now));
            Assert.Equal(now, entry.TimeStamp);
            Assert.Equal(2f, entry.Data.MarketShareDelta);
            // A range ending one second before the entry excludes it, so the range end is
            // inclusive.
            Assert.Empty(journal.GetEntriesInRange(start, now - 1));
            Assert.Single(journal.GetEntries());

            // Setting the share back to 0 leaves the journal empty.
            demand.SetMarketShare(0, false);
            Assert.Empty(journal.GetEntries());
        }
    }

    [Fact]
    public void SequencesRunChildrenUntilOneDoesNotSucceedAndSelectorsUntilOneDoesNotFail()
    {
        var log = new List<string>();
        Leaf Ok(string n) => new Leaf(n, NodeState.Succeed, log);
        Leaf Fail(string n) => new Leaf(n, NodeState.Failed, log);
        Leaf Wait(string n) => new Leaf(n, NodeState.Running, log);

        // A sequence stops at the first child that does not succeed; a selector stops at the first
        // child that does not fail.
        Assert.Equal(NodeState.Succeed, Run(new Sequence { Children = { Ok("a"), Ok("b") } }));
        Assert.Equal(NodeState.Failed, Run(new Sequence { Children = { Ok("c"), Fail("d"), Ok("never") } }));
        Assert.Equal(NodeState.Failed, Run(new Selector { Children = { Fail("e"), Fail("f") } }));
        Assert.Equal(NodeState.Succeed, Run(new Selector { Children = { Fail("g"), Ok("h"), Fail("never") } }));
        var running = new Sequence { Children = { Ok("i"), Wait("j"), Ok("never") } };
        Assert.Equal(NodeState.Running, Run(running));
        running.Stop();
        // No child named "never" ticks; Stop reaches both started children of the running
        // sequence, i and j.
        Assert.Equal("a b c d e f g h i j stop:i stop:j", string.Join(" ", log));
    }

    [Fact]
    public void ATreeTicksItsRootEachFrameFromTheNextAndReportsHowItEnded()
    {
        using (var run = new GameRun())
        {
            var log = new List<string>();
            var states = new List<NodeState>();
            var tree = new BehaviourTree { Root = new Repeat { Child = new Leaf("x", NodeState.Succeed, log) } };
            // Start ticks nothing at once; the root is ticked once per frame from the next frame.
            tree.Start(new DynamicContext(), states.Add);
            Assert.Empty(log);
            run.Frames(3);
            Assert.Equal(3, log.Count);
            tree.Stop();
            run.Frames(2);
            // Stopping reports Stopped once to the callback and stops the leaf; the two later
            // frames tick nothing.
            Assert.Equal(new[] { NodeState.Stopped }, states);
            Assert.Equal("x x x stop:x", string.Join(" ", log));

            tree = new BehaviourTree { Root = new Selector { Children = { new Leaf("y", NodeState.Failed, log) } } };
            // With a null context the selector's only child fails, and the tree reports Failed
            // within two frames.
            tree.Start(null, states.Add);
            run.Frames(2);
            Assert.Equal(NodeState.Failed, states.Last());
            Assert.NotNull(BehaviourTreePool.CreateBehaviourTree("citizen_bt").Root);
        }
    }

    [Fact]
    public void ACelebritySpawnsOnItsTimerEndsItsLifeAndOncePurchasedComesBackWhenTheSpawnerStarts()
    {
        using (var run = new GameRun())
        {
            var started = new List<string>();
            var ended = new List<string>();
            Action<HumanPresenter> onStart = h => started.Add(h.Id), onEnd = h => ended.Add(h.Id);
            // The handlers are removed in finally, so they do not stay on ViewController.Events if
            // an assertion fails.
            ViewController.Events.SpawnController.CelebrityLifeStarted += onStart;
            ViewController.Events.SpawnController.CelebrityLifeEnded += onEnd;
            try
            {
                run.Until(() => Pool.GetActiveCelebrities().Any(), "a celebrity", 300);
                HumanPresenter celebrity = Pool.GetActiveCelebrities().Single();
                Assert.Equal(new[] { "celebrity_2" }, started);
                Assert.Equal(Game.Controller.StaticData.Humans.CelebrityPoint, celebrity.Controller.LifePoint.Value);
                celebrity.Controller.SetLifePoint(0);
                // Ending the life twice reports the end only once.
                celebrity.Controller.SetLifePoint(-1);
                Assert.Equal(new[] { "celebrity_2" }, ended);

                // Once purchased, the celebrity is cleared by Stop and must be back at once, with
                // full life points, after Start.
                Game.Controller.User.Humans.GetHuman("celebrity_2").SetPurchased();
                ViewController.Instance.SpawnController.Stop();
                Assert.Empty(Pool.GetActiveCelebrities());
                ViewController.Instance.SpawnController.Start();
                celebrity = Pool.GetActiveCelebrities().Single();
                Assert.Equal("celebrity_2", celebrity.Id);
                Assert.Equal(Game.Controller.StaticData.Humans.CelebrityPoint, celebrity.Controller.LifePoint.Value);
            }
            finally
            {
                ViewController.Events.SpawnController.CelebrityLifeStarted -= onStart;
                ViewController.Events.SpawnController.CelebrityLifeEnded -= onEnd;
            }
        }
    }

    [Fact]
    public void ACrewMemberDraggedOntoABuildingsOutsideSpotWalksThere()
    {
        using (var run = new GameRun())
        {
            Assert.True(Game.Controller.User.Employees.HireEmployee("employee_3"));
            HumanPresenter crew = Game.Controller.User.Humans.GetHuman("employee_3").GetPresenter();
            if (!Pool.IsHumanActivated(crew))
            {
                Pool.ActivateHuman(crew);
            }
            crew.Controller.SetEnabled(true);
            // Placed on the street at x = -7, near the warehouse the drag aims for.
            crew.Controller.Position.Set(new Vector3(-7, 0, 0.5f));
            // Held still (speed 0) while it is pressed: a citizen walks away from the finger.
            float speed = crew.HumanMovementComponent.Speed;
            crew.HumanMovementComponent.Speed = 0;
            var dragged = new List<HumanPresenter>();
            NotificationScripts.NotificationCenter.Instance.AddObserver(n => dragged.Add((HumanPresenter)n.Data["DraggedHumanKey"]), "HumanWasDraggedNotification");
            Transform spot = View("warehouse_1").GetComponentInChildren<OutsideWaypointZoneController>().transform;

            Drag(run, crew, spot.position);
            Assert.Equal(new[] { crew }, dragged);
            StandbyPoint point = spot.GetComponentsInChildren<StandbyPoint>().First(p => p.IsReserved(crew));
            // The drop reserves a standby point at the outside spot and makes its waypoint the
            // crew member's target.
            Assert.Same(point.GetComponent<Waypoint>().WaypointController, crew.Waypoint.Value);
            crew.HumanMovementComponent.Speed = speed;
            run.Until(() => point.ContainHuman(crew), "the crew member at the spot", 50);

            crew.HumanMovementComponent.Speed = 0;
            // Draggability is switched off while the finger is still down, so the drag is dropped
            // and no notification is sent.
            Drag(run, crew, View("growhouse_1").transform.position + new Vector3(0, 0, -5.5f), () => crew.SetDraggable(false));
            Assert.Null(DragAndDropManager.Instance.CurrentDragObject);
            Assert.Single(dragged);

            crew.SetDraggable(true);
            // Every standby point not holding the crew member is reserved for a customer, so the
            // third drag finds no free point and sends nothing.
            foreach (StandbyPoint full in spot.GetComponentsInChildren<StandbyPoint>().Where(p => !p.ContainHuman(crew)))
            {
                full.ReserveForHuman(Pool.GetActiveCustomers().First());
            }
            Drag(run, crew, spot.position);
            Assert.Single(dragged);
        }
    }

    [Fact]
    public void AShopsSellerPressedLongIsDraggedOutOfTheShop()
    {
        using (var run = new GameRun())
        {
            var employees = Game.Controller.User.Employees;
            employees.HireEmployee("employee_4");
            var shop = Game.Controller.City.GetBuilding("sellhouse_1");
            shop.AddEmployee(employees.GetEmployee("employee_4"));
            // The drag is tested only once the seller stands at the shop's first cashbox.
            run.Until(() => ((SellHouseBehaviourController)shop.Behaviour).Cashboxes[0].AssignedStaff.Value != null, "the seller at his cashbox", 600);

            Drag(run, employees.GetEmployee("employee_4").Human.GetPresenter(), View("sellhouse_1").GetComponentInChildren<OutsideWaypointZoneController>().transform.position);
            // Dragging the seller to the outside spot takes him off the shop's staff.
            Assert.False(shop.ContainsEmployee(employees.GetEmployee("employee_4")));
        }
    }

    [Fact]
    public void RadioDJsAndHumansOnDutyCannotBeDragged()
    {
        using (new GameRun())
        {
            HumanPresenter dj = Game.Controller.User.Humans.GetHuman("employee_1").GetPresenter();
            dj.SetDraggable(true);
            // The radio DJ's drag controller stays off even when draggability is asked for.
            Assert.False(dj.DragController.enabled);
            Game.Controller.User.Employees.HireEmployee("employee_3");
            HumanPresenter crew = Game.Controller.User.Humans.GetHuman("employee_3").GetPresenter();
            Assert.True(crew.IsDraggable && crew.DragController.enabled);
            // As a prisoner, a crew member can no longer be made draggable.
            crew.Controller.SetPost(HumanCharacteristic.Post.Prisoner);
            crew.SetDraggable(true);
            Assert.False(crew.IsDraggable || crew.DragController.enabled);
        }
    }

    private static GameObject View(string id) => ViewController.Instance.CityPresenter.GetBuildingForID(id).gameObject;

    /// <summary>
    /// A long press on the human's upper half (1 s of real time), a wait while the camera zooms out for the drag, a move
    /// in frames to the ground point and the release there; during is done while the finger is down.
    /// </summary>
    private static void Drag(GameRun run, HumanPresenter human, Vector3 to, Action during = null)
    {
        // The press lands 0.3 units above the human's origin, on its upper half.
        Vector2 at = Camera.main.WorldToScreenPoint(human.transform.position + Vector3.up * 0.3f);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        run.Frames(1);
        // Wall-clock sleep, as the long press is timed in real time: 1.1 s passes the 1 s
        // threshold.
        System.Threading.Thread.Sleep(1100);
        // Fifteen stationary frames give the camera time to zoom out before the drag is checked.
        for (int i = 0; i < 15; i++)
        {
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Stationary, position = at });
            run.Frames(1);
        }
        Assert.Same(human.DragController, DragAndDropManager.Instance.CurrentDragObject);
        during?.Invoke();
        Vector2 target = Camera.main.WorldToScreenPoint(to);
        for (int i = 1; i <= 6; i++)
        {
            // Frames 1 to 5 move one fifth of the way each, reaching the target at 5; frame 6
            // releases there, since Math.Min(6, 5) / 5 is 1.
            Input.SetTouches(new Touch { fingerId = 0, phase = i == 6 ? TouchPhase.Ended : TouchPhase.Moved, position = Vector2.Lerp(at, target, Math.Min(i, 5) / 5f) });
            run.Frames(1);
        }
    }

    private static NodeState Run(CompositeNode node)
    {
        // A fresh context, Start, then one tick of 0.1 s; the node's state after that single tick
        // is returned.
        node.Init(new DynamicContext());
        node.Start();
        return node.Tick(0.1f);
    }

    private static Node Add(Graph graph, float x, float z)
    {
        // Nodes lie on the ground plane at y = 0, with the z argument as the second coordinate,
        // and are walkable.
        var node = new Node { WorldPosition = new Vector3(x, 0, z), Walkable = true };
        graph.AddNode(node);
        return node;
    }

    private static void Link(Graph graph, Node from, Node to, int cost)
    {
        // Each connection is one-way, from from to to; the return links at 537 and 538 are added
        // separately.
        graph.Connections.Add(new Connection { FromNode = from, ToNode = to, Cost = cost });
    }

    /// <summary>
    /// A tree node with a fixed result that records its name on each tick and "stop:" plus its name
    /// on stop, which the tree tests compare in order.
    /// </summary>
    private class Leaf : TreeNode
    {
        private readonly string _name;
        private readonly NodeState _result;
        private readonly List<string> _log;

        public Leaf(string name, NodeState result, List<string> log)
        {
            _name = name;
            _result = result;
            _log = log;
        }

        public override NodeState Tick(float deltaTime)
        {
            _log.Add(_name);
            // The fixed result is handed to SetState, and its return value is the tick's result.
            return SetState(_result);
        }

        protected override void OnStop()
        {
            _log.Add("stop:" + _name);
        }
    }
}
