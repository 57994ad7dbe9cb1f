/*
 * Spawns and removes the street population through Director.Instance.Scheduler. Start subscribes
 * to celebrity purchases and activates every employee and city employee. It spawns purchased
 * celebrities that have no post and fills the city with citizens, up to 30% of
 * GeneratedCitizensCount at once and then up to 70% in 0.01-second steps. It then starts two
 * scheduled loops, one for citizen groups and one for celebrities. Each scheduled call stores its
 * key in a field so Stop can cancel it; Stop then unsubscribes and either returns active customers
 * and celebrities to the pool or routes them to a destroy zone.
 */
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using UnityEngine;
using PathfindingSystem;
using Toolbox.Debugging;
using System.Linq;

/// <summary>
/// Brings staff, celebrities and citizens onto the streets through the Director scheduler and
/// removes them in Stop. The keys identify its pending scheduled calls so they can be
/// cancelled.
/// </summary>
public class HumanSpawnController
{
    #region Events

    /// <summary>
    /// Raised from SpawnCelebrity before the celebrity is positioned and its behaviour is
    /// activated.
    /// </summary>
    public event System.Action<HumanPresenter> CelebrityLifeStarted;
    /// <summary>
    /// Raised the first time a spawned celebrity's LifePoint drops to zero or below;
    /// OutsideWaypointZoneController listens to it to free standby points.
    /// </summary>
    public event System.Action<HumanPresenter> CelebrityLifeEnded;

    #endregion Events

    #region Fields

    /// <summary>
    /// Key of the pending SpawnCelebrities call; each reschedule after Start unschedules the old
    /// key first, so only one celebrity timer is pending.
    /// </summary>
    private uint _celebritiesUpdateKey;
    /// <summary>
    /// Key of the repeating UpdateCitizenQueue call for the current citizen group, overwritten on
    /// each SheduleSpawnCitizens run.
    /// </summary>
    private uint _updateCitizenQueueKey;
    private uint _scheduleSpawnCitizensKey;
    /// <summary>
    /// Key of the latest SchedulerPreloadCity step; each step schedules at most one successor, so
    /// the latest key is the only pending one.
    /// </summary>
    private uint _preloadCityKey;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Needs ViewController.Instance and Director.Instance to be available, because each step here
    /// uses them directly.
    /// </summary>
    public void Start()
    {
        SubscribeOnCelebrityPurchase();
        SpawnCrews();
        SpawnPurchasedCelebrities();
        PreloadSpawnCity();
        SheduleSpawnCitizens();
        _celebritiesUpdateKey = Director.Instance.Scheduler.Schedule(SpawnCelebrities, GetNextSpawnCelebrityTime());
    }

    /// <summary>
    /// With gently true, active customers and celebrities only get a route to a destroy zone and
    /// stay active; otherwise they are deactivated in the pool at once. The Exists checks let this
    /// run even when ViewController or Director no longer exist.
    /// </summary>
    public void Stop(bool gently = false)
    {
        UnSubscribeOnCelebrityPurchase();
        UnscheduleCitizens();
        if (Director.Exists)
        {
            Director.Instance.Scheduler.UnSchedule(_celebritiesUpdateKey);
        }

        var hospre = ViewController.Exists ? ViewController.Instance.HumanPoolPresenter : null;
        if (hospre != null)
        {
            DestroyHumans(hospre.GetActiveCustomers(), gently);
            DestroyHumans(hospre.GetActiveCelebrities(), gently);
        }
    }

    private void SpawnCrews()
    {
        var employees = Game.Controller.User.Employees.Employees;
        SpawnCrews(employees);
        var cityStaff = Game.Controller.User.Employees.CityEmployees;
        SpawnCrews(cityStaff);
    }

    /// <summary>
    /// Activates and enables each employee's presenter; unlike citizens and celebrities, crews get
    /// no spawn position or new behaviour here.
    /// </summary>
    private void SpawnCrews(IReadonlyList<IEmployee> employees)
    {
        for (int i = 0; i < employees.Count; i++)
        {
            var employee = employees[i];
            var h = employee.Human.GetPresenter();
            ViewController.Instance.HumanPoolPresenter.ActivateHuman(h);
            h.Controller.UpdateDemand();
            SpawnHuman(h);
        }
    }

    /// <summary>
    /// Runs one citizen group: spawns one citizen now, schedules UpdateCitizenQueue at the citizen
    /// spawn delay with the group count as the third argument, then schedules itself again after a
    /// random group pause plus one spawn delay per group member. Example: count 3, spawn delay 2
    /// and pause 10 start the next group after 16.
    /// </summary>
    private void SheduleSpawnCitizens()
    {
        UpdateCitizenQueue();
        // Holds the group size from GetCitizenGroupCount, 1 to 4, not a time.
        var delay = GetCitizenGroupCount();
        _updateCitizenQueueKey = Director.Instance.Scheduler.Schedule(UpdateCitizenQueue, GetCitizenSpawnDelay(),
            delay);
        _scheduleSpawnCitizensKey =
            Director.Instance.Scheduler.Schedule(SheduleSpawnCitizens, GetCitizenGroupSpawnDelay() + GetCitizenSpawnDelay() * delay);
    }

    private void UnscheduleCitizens()
    {
        if (!Director.Exists)
        {
            return;
        }

        Director.Instance.Scheduler.UnSchedule(_updateCitizenQueueKey);
        Director.Instance.Scheduler.UnSchedule(_scheduleSpawnCitizensKey);
        Director.Instance.Scheduler.UnSchedule(_preloadCityKey);
    }

    /// <summary>
    /// Adds one common citizen unless active customers already exceed GeneratedCitizensCount; with
    /// a limit of 100, a call at exactly 100 still spawns one more. Does nothing when the pool
    /// returns no human.
    /// </summary>
    private void UpdateCitizenQueue()
    {
        if (ViewController.Instance.HumanPoolPresenter.GetActiveCustomers().Count >
            Game.Controller.StaticData.Humans.GeneratedCitizensCount)
            return;
        HumanPresenter h =
            ViewController.Instance.HumanPoolPresenter.ActivateHuman(HumanCharacteristic.Recognition.Common);
        if (h != null)
            SpawnCitizen(h);
    }

    /// <summary>
    /// Used by both the citizen loop and the preload steps in SchedulerPreloadCity.
    /// </summary>
    private void SpawnCitizen(HumanPresenter human)
    {
        Game.Controller.User.Humans.RecalculateHumanStats(human.Controller);
        SetupSpawnPosition(human);
        human.Controller.SetLifePoint(Game.Controller.StaticData.Humans.CitizenPoint);
        human.BehaviourComponent.SetBehaviour(new GameRolesBehaviourSystem.CitizenHumanBehaviour(human));
        SpawnHuman(human);
    }

    /// <summary>
    /// Only purchased humans whose Post is None are spawned here as celebrities; those holding a
    /// post are skipped.
    /// </summary>
    private void SpawnPurchasedCelebrities()
    {
        foreach (var hum in Game.Controller.User.Humans.PurchasedHumans)
        {
            if (hum.Post.Value != HumanCharacteristic.Post.None)
                continue;
            var h = hum.GetPresenter();
            ViewController.Instance.HumanPoolPresenter.ActivateHuman(h);
            // Unity's implicit bool test: true only when the presenter exists and has not been
            // destroyed.
            if (h)
            {
                h.Controller.SetLifePoint(Game.Controller.StaticData.Humans.CelebrityPoint);
                SpawnCelebrity(h);
            }
        }
    }

    /// <summary>
    /// When tracked celebrities exceed SpawnedCelebrityMaxCount it returns without rescheduling,
    /// and the loop waits until OnCelebrityPurchased schedules it again. Otherwise it activates one
    /// celebrity that CanBePurchased, if the pool has one, and picks the next delay from the new
    /// tracked count.
    /// </summary>
    private void SpawnCelebrities()
    {
        if (GetTrackedCelebritiesCount() > Game.Controller.StaticData.Humans.SpawnedCelebrityMaxCount) return;

        // Cancels the key of the call now running before the new key is stored.
        Director.Instance.Scheduler.UnSchedule(_celebritiesUpdateKey);

        HumanPresenter h = ViewController.Instance.HumanPoolPresenter.ActivateHuman(
            HumanCharacteristic.Recognition.Celebrity, hum => hum.Controller.CanBePurchased);
        if (h != null)
        {
            h.Controller.SetLifePoint(Game.Controller.StaticData.Humans.CelebrityPoint);
            SpawnCelebrity(h);
        }

        _celebritiesUpdateKey = Director.Instance.Scheduler.Schedule(SpawnCelebrities, GetNextSpawnCelebrityTime());
    }

    /// <summary>
    /// On the first change to zero or below it unsubscribes itself, so CelebrityLifeEnded fires
    /// once per spawn.
    /// </summary>
    private void OnCelebrityLifeChanged(IHuman human)
    {
        if (human.LifePoint.Value <= 0)
        {
            human.LifePoint.SChanged -= OnCelebrityLifeChanged;
            var hEntity = human as HumanEntity;
            if (CelebrityLifeEnded != null)
            {
                CelebrityLifeEnded(hEntity.GetPresenter());
            }
        }
    }

    /// <summary>
    /// Shared by purchased, randomly spawned and newly bought celebrities; post changes feed
    /// OnPostChanged and life point changes feed OnCelebrityLifeChanged.
    /// </summary>
    private void SpawnCelebrity(HumanPresenter human)
    {
        human.Controller.Post.SChanged += OnPostChanged;
        human.Controller.LifePoint.SChanged += OnCelebrityLifeChanged;
        if (CelebrityLifeStarted != null)
            CelebrityLifeStarted(human);
        SetupSpawnPosition(human);
        human.BehaviourComponent.SetBehaviour(new GameRolesBehaviourSystem.CitizenHumanBehaviour(human));
        SpawnHuman(human);
    }

    /// <summary>
    /// UpdateDemand runs first so the strain lock is current: unlocked humans start at
    /// GetNextSpawnGameZone, locked ones at GetFurtherSpawnGameZone, each offset by up to 0.5 on x
    /// and z.
    /// </summary>
    private void SetupSpawnPosition(HumanPresenter human)
    {
        human.Controller.UpdateDemand();
        human.HumanMovementComponent.StopMove();

        Vector3 startPos;
        if (!human.Controller.Demand.Strain.IsLocked.Value)
        {
            startPos = Game.Controller.City.SpawnDestroyController.GetNextSpawnGameZone().CenterPosition;
        }
        else
        {
            startPos = Game.Controller.City.SpawnDestroyController.GetFurtherSpawnGameZone().CenterPosition;
        }

        var destPos = startPos + GetStartPointRandomOffset();
        human.Controller.Position.Set(destPos);
    }

    /// <summary>
    /// Last step of each spawn path: clears WaitDestroy, enables the human, activates its behaviour
    /// and sets a random speed between MinSpead and MaxSpeed. Callers set position and behaviour
    /// before calling it.
    /// </summary>
    public void SpawnHuman(HumanPresenter human)
    {
        human.Controller.WaitDestroy.Set(false, false);
        human.Controller.SetEnabled(true);        
        human.BehaviourComponent.Activate();
        human.HumanMovementComponent.Speed = GetCitizenSpeed();
    }

    private void DestroyHumans(List<HumanPresenter> humans, bool gently)
    {
        for (int i = 0; i < humans.Count; i++)
            DestroyHuman(humans[i], gently);
    }

    /// <summary>
    /// The gentle path only sets a waypoint towards a destroy zone; the human remains active until
    /// it gets there.
    /// </summary>
    private void DestroyHuman(HumanPresenter human, bool gently)
    {
        if (gently)
        {
            var showPoint = Game.Controller.City.SpawnDestroyController.GetRouteToDestroyZone(human);
            human.Waypoint.Set(showPoint);
        }
        else
        {
            ViewController.Instance.HumanPoolPresenter.DeactivateHuman(human, false);
        }
    }

    /// <summary>
    /// Acts only when Purchased turns true: it unsubscribes, spawns the celebrity and restarts the
    /// celebrity timer, so the next delay reflects the new tracked count.
    /// </summary>
    void OnCelebrityPurchased(IHuman obj)
    {
        if (obj.Purchased.Value)
        {
            ViewController.Instance.HumanPoolPresenter.ActivateHuman(obj.GetPresenter());
            obj.SetLifePoint(Game.Controller.StaticData.Humans.CelebrityPoint);
            obj.Purchased.SChanged -= OnCelebrityPurchased;
            obj.SetLifePoint(Game.Controller.StaticData.Humans.CelebrityPoint);
            SpawnCelebrity(obj.GetPresenter());
            Director.Instance.Scheduler.UnSchedule(_celebritiesUpdateKey);
            _celebritiesUpdateKey = Director.Instance.Scheduler.Schedule(SpawnCelebrities, GetNextSpawnCelebrityTime());
        }
    }

    /// <summary>
    /// Restores CelebrityPoint whenever the celebrity's Post becomes None.
    /// </summary>
    void OnPostChanged(IHuman obj)
    {
        if (obj.Post.Value == HumanCharacteristic.Post.None)
        {
            obj.SetLifePoint(Game.Controller.StaticData.Humans.CelebrityPoint);
        }
    }

    /// <summary>
    /// Tracked counts 0, 1 and 2 read CelebritySpawnTimes at that index, and 3 or more read index
    /// 3, so the table needs at least four entries. Example: 5 tracked celebrities use
    /// CelebritySpawnTimes[3].
    /// </summary>
    int GetNextSpawnCelebrityTime()
    {
        int time;
        switch (GetTrackedCelebritiesCount())
        {
            case 0:
                time = Game.Controller.StaticData.Humans.CelebritySpawnTimes[0];
                break;

            case 1:
                time = Game.Controller.StaticData.Humans.CelebritySpawnTimes[1];
                break;

            case 2:
                time = Game.Controller.StaticData.Humans.CelebritySpawnTimes[2];
                break;

            default:
                time = Game.Controller.StaticData.Humans.CelebritySpawnTimes[3];
                break;
        }

        return time;
    }

    void SubscribeOnCelebrityPurchase()
    { 
        var celebrities = ViewController.Instance.HumanPoolPresenter.GetAllCelebrities();
        foreach (var celebrity in celebrities)
        {
            celebrity.Controller.Purchased.SChanged += OnCelebrityPurchased;
        }
    }

    void UnSubscribeOnCelebrityPurchase()
    {
        if (!ViewController.Exists || ViewController.Instance.HumanPoolPresenter == null)
            return;

        var celebrities = ViewController.Instance.HumanPoolPresenter.GetAllCelebrities();
        foreach (var celebrity in celebrities)
        {
            celebrity.Controller.Purchased.SChanged -= OnCelebrityPurchased;
        }
    }

    /// <summary>
    /// Counts active celebrities whose LifePoint is zero or more; it feeds both the cap check in
    /// SpawnCelebrities and the delay choice.
    /// </summary>
    int GetTrackedCelebritiesCount()
    {
        var activeCelebs = ViewController.Instance.HumanPoolPresenter.GetActiveCelebrities();
        activeCelebs = activeCelebs.FindAll(c => c.Controller.LifePoint.Value >= 0);
        return activeCelebs.Count;
    }

    #endregion Methods

    #region Other Methods

    /// <summary>
    /// Returns a random offset in [-range, range] on x and z, with y kept at 0.
    /// </summary>
    private Vector3 GetStartPointRandomOffset(float range = 0.5f)
    {
        return new Vector3(UnityEngine.Random.Range(-range, range), 0f, UnityEngine.Random.Range(-range, range));
    }

    private float GetCitizenSpawnDelay()
    {
        var delay = Game.Controller.StaticData.Humans.CitizenSpanDelay;
        return delay;
    }

    private float GetCitizenGroupSpawnDelay()
    {
        var delay = UnityEngine.Random.Range(Game.Controller.StaticData.Humans.GroupCitizenSpanDelayMin,
            Game.Controller.StaticData.Humans.GroupCitizenSpanDelayMax);
        return delay;
    }

    private float GetCitizenSpeed()
    {
        return UnityEngine.Random.Range(Game.Controller.StaticData.Humans.MinSpead, Game.Controller.StaticData.Humans.MaxSpeed);
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so this returns 1 to 4.
    /// </summary>
    private int GetCitizenGroupCount()
    {
        return (int)(UnityEngine.Random.Range(1, 5));
    }

    /// <summary>
    /// Fills the city in one pass to 30% of GeneratedCitizensCount (100 gives 30) with citizens
    /// that have no post. Each is placed at a crossroad chosen by GetPreloadCrossRoad rather than
    /// at a spawn zone, and that crossroad behaviour is handed to CitizenHumanBehaviour. It stops
    /// early when the pool has no matching human, logs the elapsed time, then passes on to
    /// SchedulerPreloadCity.
    /// </summary>
    private void PreloadSpawnCity()
    {
        TimeLogger spawnLogger = new TimeLogger("Spawn.Init");
        spawnLogger.Start();

        // Counts preloaded citizens per crossroad across the whole preload, so busier crossroads
        // need more visits before they are chosen again.
        Dictionary<CrossRoad, int> crossRoadCount = new Dictionary<CrossRoad, int>();
        while (ViewController.Instance.HumanPoolPresenter.GetActiveCustomers().Count < Game.Controller.StaticData.Humans.GeneratedCitizensCount * 0.3f)
        {
            HumanPresenter h = ViewController.Instance.HumanPoolPresenter.ActivateHuman(HumanCharacteristic.Recognition.Common, (humPresenter) => { return humPresenter.Controller.Post.Value == HumanCharacteristic.Post.None; });
            if (h == null)
                break;
            Game.Controller.User.Humans.RecalculateHumanStats(h.Controller);
            Vector3 startPoint = Game.Controller.City.SpawnDestroyController.GetNextSpawnGameZone().CenterPosition;
            CitizenCrossRoadBehaviour behaviour = new CitizenCrossRoadBehaviour();
            behaviour.GetNextConnection(startPoint);

            GetPreloadCrossRoad(startPoint, ref behaviour, ref crossRoadCount);
            
            h.Controller.SetPosition(behaviour.CurrentRoadConnection.Connection.ToCrossRoad.GetWaypoint().CenterPosition + GetStartPointRandomOffset());
            h.Controller.SetLifePoint(Game.Controller.StaticData.Humans.CitizenPoint);
            h.HumanMovementComponent.StopMove();
            h.HumanMovementComponent.Speed = GetCitizenSpeed();
            h.BehaviourComponent.SetBehaviour(new GameRolesBehaviourSystem.CitizenHumanBehaviour(h, behaviour));
            SpawnHuman(h);
        }
        spawnLogger.LogTime("Spawn Init");
        spawnLogger.Stop();
        SchedulerPreloadCity();
    }

    /// <summary>
    /// Adds one citizen per step through UpdateCitizenQueue and repeats every 0.01 seconds while
    /// active customers stay below 70% of GeneratedCitizensCount (100 gives 70).
    /// </summary>
    void SchedulerPreloadCity()
    {
        UpdateCitizenQueue();

        if (ViewController.Instance.HumanPoolPresenter.GetActiveCustomers().Count < Game.Controller.StaticData.Humans.GeneratedCitizensCount * 0.7f)
        {
            _preloadCityKey = Director.Instance.Scheduler.Schedule(SchedulerPreloadCity, 0.01f);
        }
    }

    /// <summary>
    /// Walks connections from position, recording each crossroad reached, and stops at the first
    /// Distributed connection whose crossroad has been reached in this walk more times than it
    /// already holds preloaded citizens. Example: a crossroad holding 2 is accepted only on its
    /// third visit, while a new one is accepted on its first. The chosen crossroad's count then
    /// rises by one.
    /// </summary>
    void GetPreloadCrossRoad(Vector3 position, ref CitizenCrossRoadBehaviour behaviour, ref Dictionary<CrossRoad, int> busyCrossRoad)
    {
        List<CrossRoad> usedCrossRoad = new List<CrossRoad>();
        int countCross = 0;
        int countCross2 = 0;
        do
        {
            behaviour.GetNextConnection(position);
            usedCrossRoad.Add(behaviour.CurrentRoadConnection.Connection.ToCrossRoad);

            if (!busyCrossRoad.ContainsKey(behaviour.CurrentRoadConnection.Connection.ToCrossRoad))
                countCross = busyCrossRoad[behaviour.CurrentRoadConnection.Connection.ToCrossRoad] = 0;
            else
                countCross = busyCrossRoad[behaviour.CurrentRoadConnection.Connection.ToCrossRoad];

            CrossRoad cr = behaviour.CurrentRoadConnection.Connection.ToCrossRoad;
            countCross2 = usedCrossRoad.FindAll((c) => { return c == cr; }).Count;
        } while (behaviour.CurrentRoadConnection.Connection.Type != TypeConnection.Distributed || countCross >= countCross2);

        busyCrossRoad[behaviour.CurrentRoadConnection.Connection.ToCrossRoad] += 1;
    }
    #endregion Other Methods
}
