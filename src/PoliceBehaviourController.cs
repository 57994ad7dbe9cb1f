/*
 * Keeps the humans held at a police building, each with a release time and a scheduled callback
 * that frees them once that time has passed. Init rebuilds the humans and records from a saved
 * state, resolving each human through the employees controller, and GetState turns them back into
 * a saved state. AddHuman schedules CheckForFreedom for the human's exit time, and each time it
 * runs it checks every record, not only the one that scheduled it. Times are DateTime ticks and
 * are compared with DateTime.Now.Ticks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Linq;

public class PoliceBehaviourController : IAlertEventsProvider, IBuildingBehaviour, IBuildingBehaviourController, IDeInitializable, IStateOwner<BuildingBehaviourState>, IController<BuildingBehaviourState, IBuildingController>
{
    private readonly ObservableCollection<IAlertEventsProvider> _alertProviders = new ObservableCollection<IAlertEventsProvider>();
    private readonly ObservableCollection<IHuman> _humans = new ObservableCollection<IHuman>();
    /// <summary>
    /// Keyed by human; holds the times and schedule id that AddHuman created for that human.
    /// </summary>
    private readonly Dictionary<IHuman, PoliceRecord> _records = new Dictionary<IHuman, PoliceRecord>();

    #region Constructor
    public PoliceBehaviourController()
    {

    }
    #endregion

    #region IController<BuildingBehaviourState, IBuildingController> Members
    void IController<BuildingBehaviourState, IBuildingController>.Init(BuildingBehaviourState state, IBuildingController building)
    {
        Init(state as PoliceBehaviourState, building);
    }
    #endregion

    #region IAlertEventsProvider Members

    public event Action AlertsChanged;

    #endregion

    #region IBuildingBehaviourController Members
    public IBuildingController Building { get; private set; }
    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders { get { return _alertProviders; } }
    public IObservableReadonlyCollection<IHuman> Humans { get { return _humans; } }

    public void Init(PoliceBehaviourState state, IBuildingController building)
    {
        Building = building;
        // Records, humans and alert providers are cleared, so calling Init twice does not
        // duplicate them.
        _records.Clear();
        _humans.Clear();
        _alertProviders.Clear();

        // With no state the controller stays empty and does not add itself to the alert providers.
        if (state == null) return;

        var emp = DependecyInjection.DependencyResolver<IEmployeesController>.Resolve();
        for (int i = 0; i < state.HumanIds.Count; i++)
        {
            var id = state.HumanIds[i];
            var employee = emp.GetEmployee(id);

            // The saved record is matched to the human by id, because the ids and records are
            // stored as separate lists.
            var rs = state.Records.Find(r => r.HumanId == id);

            AddHuman(employee.Human, rs.ExitTime, rs.StartTime);
            // Called after AddHuman, so the human is already in Humans and has a record when the
            // employees controller is told about the jailing.
            emp.InitJailHuman(this, employee.Human);
        }

        _alertProviders.Add(this);
    }

    public void DeInit()
    {

    }

    public BuildingBehaviourState GetState()
    {
        return new PoliceBehaviourState()
        {
            HumanIds = _humans.Select(h => h.Id).ToList(),
            Records = _records.Select(kvp => new PoliceRecordState() { HumanId = kvp.Key.Id, ExitTime = kvp.Value.ExitTime, StartTime = kvp.Value.StartTime }).ToList(),
        };
    }

    /// <summary>
    /// Returns long.MinValue for a human without a record, which no real tick count can equal.
    /// </summary>
    public long GetExitTime(IHuman human)
    {
        var res = long.MinValue;
        if (_records.ContainsKey(human)) res = _records[human].ExitTime;
        return res;
    }

    /// <summary>
    /// Only cancels the scheduled callback; the record and the human stay until RemoveHuman is
    /// called.
    /// </summary>
    public void CancelSchedule(IHuman human)
    {
        if (_records.ContainsKey(human))
        {
            Director.Instance.Scheduler.UnSchedule(_records[human].ScheduleId.Value);
        }
    }

    public void AddHuman(IHuman human, long exitTime, long startTime)
    {
        // Exit time minus now, in ticks, becomes the delay: an exit 30 seconds ahead is
        // 300,000,000 ticks, which gives a 30f second delay. An exit time already passed gives a
        // negative delay.
        var time = new TimeSpan(exitTime - DateTime.Now.Ticks);
        var scheduleId = Director.Instance.Scheduler.Schedule(CheckForFreedom, (float)time.TotalSeconds);
        var record = new PoliceRecord(human, startTime, exitTime, scheduleId);
        // Dictionary.Add throws for a human that already has a record, before the human is added
        // to Humans.
        _records.Add(human, record);
        _humans.Add(human);
    }

    public void RemoveHuman(IHuman human)
    {
        // Clears the Crew post flag before the human is dropped from both collections.
        human.SetPost(HumanCharacteristic.Post.Crew, false);
        _humans.Remove(human);
        _records.Remove(human);
    }
    #endregion

    #region IWorkingPlaceProvider Members
    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        throw new NotSupportedException();
    }
    #endregion

    public override string ToString()
    {
        var buildingID = Building == null ? "<none>" : Building.Id;
        return "HospitalBC|" + buildingID;
    }

    public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
    {
        throw new NotSupportedException();
    }

    private void CheckForFreedom()
    {
        // Humans to free are collected first, so that no change to _records caused by LetHumanFree
        // happens while the dictionary is being enumerated.
        var released = new List<IHuman>();
        foreach (var record in _records)
        {
            // Strictly earlier than now, so a human whose exit time equals the current tick is
            // freed on a later check.
            if (record.Value.ExitTime < DateTime.Now.Ticks)
            {
                released.Add(record.Key);
            }
        }

        if (released.Count > 0)
        {
            for (int i = 0; i < released.Count; i++)
            {
                var emp = DependecyInjection.DependencyResolver<IEmployeesController>.Resolve();
                emp.LetHumanFree(released[i]);
            }
        }
    }
}


public class PoliceRecord
{
    public PoliceRecord()
    {
    }

    /// <summary>
    /// startTime and exitTime are DateTime ticks; scheduleId is what the scheduler returned and is
    /// later passed to UnSchedule.
    /// </summary>
    public PoliceRecord(IHuman human, long startTime, long exitTime, uint? scheduleId)
    {
        Human = human;
        StartTime = startTime;
        ExitTime = exitTime;
        ScheduleId = scheduleId;
    }

    public uint? ScheduleId { get; private set; }
    public IHuman Human { get; private set; }
    public long StartTime { get; private set; }
    public long ExitTime { get; private set; }
}
