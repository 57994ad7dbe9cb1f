/*
 * Tracks the humans held in a hospital building, each with a medical record of start and exit
 * times in DateTime ticks. Init rebuilds the humans and records from saved state by resolving each
 * id through the employees controller, and GetState writes both back out. AddHuman schedules a
 * check for the human's exit time. When that check fires, CheckForFreedom asks the employees
 * controller to free every human whose exit time has passed. RemoveHuman drops a human and its
 * record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Linq;

public class HospitalBehaviourController : IAlertEventsProvider, IBuildingBehaviour, IBuildingBehaviourController, IDeInitializable, IStateOwner<BuildingBehaviourState>, IController<BuildingBehaviourState, IBuildingController>
{
	public IBuildingController Building { get; private set; }

	public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders => this._alertProviders;

	public IObservableReadonlyCollection<IHuman> Humans => this._humans;

	void IController<BuildingBehaviourState, IBuildingController>.Init(BuildingBehaviourState state, IBuildingController building)
	{
		// If the state is not a HospitalBehaviourState, the cast yields null, so Init only clears
		// its collections and returns.
		this.Init(state as HospitalBehaviourState, building);
	}

	public event Action AlertsChanged;

	private readonly ObservableCollection<IAlertEventsProvider> _alertProviders = new ObservableCollection<IAlertEventsProvider>();

	private readonly ObservableCollection<IHuman> _humans = new ObservableCollection<IHuman>();

	private readonly Dictionary<IHuman, MedicalRecord> _records = new Dictionary<IHuman, MedicalRecord>();

	public void Init(HospitalBehaviourState state, IBuildingController building)
	{
		this.Building = building;
		// Clearing first means a repeated Init replaces earlier contents instead of adding to
		// them.
		this._records.Clear();
		this._humans.Clear();
		this._alertProviders.Clear();
		if (state == null)
		{
			return;
		}
		IEmployeesController employeesController = DependecyInjection.DependencyResolver<IEmployeesController>.Resolve();
		for (int i = 0; i < state.HumanIds.Count; i++)
		{
			string id = state.HumanIds[i];
			IEmployee employee = employeesController.GetEmployee(id);
			// Each saved id is paired with the record that carries the same HumanId.
			MedicalRecordState medicalRecordState = state.Records.Find((MedicalRecordState r) => r.HumanId == id);
			// The arguments go exit first, then start, as AddHuman's signature expects.
			this.AddHuman(employee.Human, medicalRecordState.ExitTime, medicalRecordState.StartTime);
			employeesController.InitHospitalHuman(this, employee.Human);
		}
		// The controller lists itself as an alert provider, but only when a non-null state was
		// given.
		this._alertProviders.Add(this);
	}

	public void DeInit()
	{
	}

	public BuildingBehaviourState GetState()
	{
		return new HospitalBehaviourState
		{
			HumanIds = (from h in this._humans
			select h.Id).ToList<string>(),
			Records = (from kvp in this._records
			select new MedicalRecordState
			{
				HumanId = kvp.Key.Id,
				ExitTime = kvp.Value.ExitTime,
				StartTime = kvp.Value.StartTime
			}).ToList<MedicalRecordState>()
		};
	}

	public long GetExitTime(IHuman human)
	{
		// long.MinValue is returned when the human has no record.
		long result = long.MinValue;
		if (this._records.ContainsKey(human))
		{
			result = this._records[human].ExitTime;
		}
		return result;
	}

	public void AddHuman(IHuman human, long exitTime, long startTime)
	{
		// The delay is the exit time minus now. For example, an exit 100,000,000 ticks ahead gives
		// a 10 second delay, while an exit time already past gives a negative delay.
		TimeSpan timeSpan = TimeSpan.FromTicks(exitTime - DateTime.Now.Ticks);
		uint scheduleId = Director.Instance.Scheduler.Schedule(delegate()
		{
			this.CheckForFreedom();
		}, (float)timeSpan.TotalSeconds);
		MedicalRecord value = new MedicalRecord(human, startTime, exitTime, new uint?(scheduleId));
		// Dictionary.Add throws for a human that already has a record, so a human is added at most
		// once until removed.
		this._records.Add(human, value);
		this._humans.Add(human);
	}

	public void CancelSchedule(IHuman human)
	{
		if (this._records.ContainsKey(human))
		{
			// This only unschedules the check and leaves the record in place.
			Director.Instance.Scheduler.UnSchedule(this._records[human].ScheduleId.Value);
		}
	}

	public void RemoveHuman(IHuman human)
	{
		// Removal does not unschedule the exit check; CancelSchedule does that separately.
		human.SetPost(HumanCharacteristic.Post.Crew, false);
		this._humans.Remove(human);
		this._records.Remove(human);
	}

	public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
	{
		throw new NotSupportedException();
	}

	public override string ToString()
	{
		string text = (this.Building == null) ? "<none>" : this.Building.Id;
		return "HospitalBC|" + text;
	}

	private void CheckForFreedom()
	{
		// Due humans are gathered into a separate list, so the dictionary is not being enumerated
		// while they are freed.
		List<IHuman> list = new List<IHuman>();
		foreach (KeyValuePair<IHuman, MedicalRecord> keyValuePair in this._records)
		{
			// The comparison is strict, so a human counts as due only after the exit tick has
			// passed.
			if (keyValuePair.Value.ExitTime < DateTime.Now.Ticks)
			{
				list.Add(keyValuePair.Key);
			}
		}
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				IEmployeesController employeesController = DependecyInjection.DependencyResolver<IEmployeesController>.Resolve();
				employeesController.LetHumanFree(list[i]);
			}
		}
	}

	public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
	{
		throw new NotSupportedException();
	}
}
