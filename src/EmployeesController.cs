/*
 * Keeps the player's hired team, the fixed city staff and the humans sent on recon, jail or
 * hospital trips, and exposes them as observable collections and properties. Init rebuilds the
 * team and city staff from saved IDs, restores recon members from their saved post, and then binds
 * to the user level and the bonus slot count so that the team cap follows both. Hire, fire, recon,
 * jail and hospital calls change a human's post and move them between these collections. Two
 * dictionaries remember which jail or hospital holds each human, so that redemption and release
 * can find them later. GetState writes back only the employee IDs and the bonus slot count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using DependecyInjection;
using GameRolesBehaviourSystem;
using Core.Messaging;
using UnityEngine;

public class EmployeesController : IDeInitializable, IEmployeesController, IController<UserEmployeesState, EmployeesData>, IStateOwner<UserEmployeesState> {
    private EmployeesData _employeesData;

    /// <summary>
    /// The hired team, persisted through GetState and counted against MaxTeamSize by CanHire.
    /// </summary>
    private readonly EObservableCollection<Employee, IEmployee> _employees = new EObservableCollection<Employee, IEmployee>();
    /// <summary>
    /// City staff, rebuilt on each Init from the static EmployeesData IDs rather than from the user
    /// state, so they are never saved.
    /// </summary>
    private readonly EObservableCollection<Employee, IEmployee> _cityEmployees = new EObservableCollection<Employee, IEmployee>();

    /// <summary>
    /// Extra team slots: restored from the save and raised by one for each celebrity purchase.
    /// </summary>
    private readonly IntProperty _bonusSlotsCount = new IntProperty(0);
    private readonly IntProperty _teamSize = new IntProperty(0);
    /// <summary>
    /// Starts at 0, so CanHire stays false until OnUserLevelChanged or OnBonusSlotsChanged has run
    /// and filled in the level-based cap.
    /// </summary>
    private readonly IntProperty _maxTeamSize = new IntProperty(0);

    /// <summary>
    /// Humans currently away on recon; the recon and jail/hospital methods add and remove them, and
    /// Pause/ResumeRecon walk this list.
    /// </summary>
    private readonly ObservableCollection<IHuman> _reconers = new ObservableCollection<IHuman>();
    private readonly ObservableCollection<CrewReconBehaviour> _reconerSaved = new ObservableCollection<CrewReconBehaviour>();

    private int _currentUserLevel;
    /// <summary>
    /// Maps each held human to the hospital building that holds them; filled by PrepareToHospital
    /// or InitHospitalHuman and cleared by LetHumanFree.
    /// </summary>
    private Dictionary<IHuman, HospitalBehaviourController> _hospitalsBehaviours = new Dictionary<IHuman, HospitalBehaviourController>();
    /// <summary>
    /// Same as the hospital map, but for jails.
    /// </summary>
    private Dictionary<IHuman, PoliceBehaviourController> _policeBehaviours = new Dictionary<IHuman, PoliceBehaviourController>();

    private IHumanPoolController _humanPool;

    #region public API

    public IObservableReadonlyCollection<IEmployee> Employees {
        get { return _employees; }
    }

    public IObservableReadonlyCollection<IEmployee> CityEmployees {
        get { return _cityEmployees; }
    }

    public IReadOnlyProperty<int> BonusSlotsCount {
        get { return _bonusSlotsCount; }
    }

    public IReadOnlyProperty<int> TeamSize {
        get { return _teamSize; }
    }

    public IReadOnlyProperty<int> MaxTeamSize {
        get { return _maxTeamSize; }
    }

    public bool CanHire {
        // Compares the live collection count, not _teamSize, with the cap; with a cap of 7, a
        // seventh hire passes and an eighth is refused.
        get { return _employees.Count < MaxTeamSize.Value; }
    }

    public IObservableReadonlyCollection<IHuman> Reconers {
        get { return _reconers; }
    }

    #endregion

    #region Init

    /// <summary>
    /// The user level is bound after the collections are filled, so the cap can only be computed
    /// once _employeesData is set.
    /// </summary>
    public void Init(UserEmployeesState employeesState, EmployeesData teamData) {
        _humanPool = DependencyResolver<IHumanPoolController>.Resolve();
        _employeesData = teamData;

        FillEmployeesCollection(employeesState.EmployeeIDs, _humanPool);
        FillCityEmployeesCollection(teamData.CityEmployeesIDs, _humanPool);

        _bonusSlotsCount.Set(employeesState.BonusSlotsCount);
        // Each celebrity's Purchased flag is watched so that buying one grants a bonus slot.
        foreach (var human in Game.Controller.User.Humans.Humans) {
            if (human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity) {
                human.Purchased.ValueChanged += SetPurchasedCelebrity;
            }
        }
        // Recon state is not saved separately; members whose restored post is Recon are put back
        // into _reconers here.
        FillReconEmployers();
        IExperienceController experience = DependencyResolver<IExperienceController>.Resolve();
        experience.CurrentLevel.Bind(OnUserLevelChanged);
        // A bonus slot change recomputes the cap using the level stored by the last level
        // callback.
        _bonusSlotsCount.Bind(OnBonusSlotsChanged);
    }

    /// <summary>
    /// Undoes Init's subscriptions so the level property, the bonus slots and the celebrities no
    /// longer call back into this controller.
    /// </summary>
    public void DeInit() {
        IExperienceController experience = DependencyResolver<IExperienceController>.Resolve();
        experience.CurrentLevel.Detach(OnUserLevelChanged);
        _bonusSlotsCount.Detach(OnBonusSlotsChanged);

        foreach (IHuman human in _humanPool.Humans) {
            if (human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity) {
                human.Purchased.ValueChanged -= SetPurchasedCelebrity;
            }
        }
        _employees.Dispose();
    }

    #endregion

    #region IStateOwner<UserEmployeesState> impl

    /// <summary>
    /// Builds a fresh state holding the team's human IDs in collection order plus the current bonus
    /// slot count.
    /// </summary>
    public UserEmployeesState GetState() {
        UserEmployeesState state = new UserEmployeesState();
        List<string> list = new List<string>();
        foreach (Employee employee in _employees) {
            list.Add(employee.Human.Id);
        }
        state.EmployeeIDs = list;
        state.BonusSlotsCount = _bonusSlotsCount.Value;
        return state;
    }

    #endregion

    #region Recon loot

    /// <summary>
    /// Every bag entry is either an item, added as one unit, or a seed stack, added by strain with
    /// its count. The soft currency is then paid out and the human goes back to Crew through
    /// FromRecon.
    /// </summary>
    public void CollectReconLoot(CrewReconBehaviour reconer) {
        IUserController user = DependencyResolver<IUserController>.Resolve();

        ReconBag bag = reconer.Bag;
        foreach (var itemContainer in bag.Items.EnumerateValues()) {
            if (itemContainer.Item != null) {
                user.Inventory.Add(itemContainer.Item, 1);
            }
            else if (itemContainer.Seed != null) {
                user.Planting.AddSeed(itemContainer.Seed.Strain, itemContainer.Seed.Count.Value);
            }
        }

        user.Wallet.Add(bag.SoftCurrency.Value);
        FromRecon(reconer.Controller.Id);
    }

    #endregion

    #region Attach / Detach staff

    /// <summary>
    /// Only Crew and Staff posts can be put at a working place; recon, prisoner and patient posts
    /// are refused.
    /// </summary>
    public bool CanAttach(IEmployee e) {
        if (e.Human.Post.Value == HumanCharacteristic.Post.Crew || e.Human.Post.Value == HumanCharacteristic.Post.Staff) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the concrete Employee type can be attached; other IEmployee implementations are
    /// ignored.
    /// </summary>
    public void AttachStaff(IEmployee e, IWorkingPlace place) {
        Employee employee = e as Employee;
        if (employee == null) {
            return;
        }
        employee.AttachToWorkingPlace(place);
    }

    /// <summary>
    /// The employee is released from its own working place and also removed from whichever city
    /// building lists it as staff.
    /// </summary>
    public void DetachStaff(IEmployee e) {
        Employee employee = e as Employee;
        if (employee != null) {
            employee.DetachFromWorkingPlace();
        }

        IBuildingController buildingController = ViewController.Instance.CityPresenter.GetBuildingWithStaff(employee.Human);

        if (buildingController != null) {
            buildingController.RemoveEmployee(employee);
        }
    }

    #endregion

    #region Jail & Hospital Employees

    /// <summary>
    /// Returns null when the human is not held in any hospital.
    /// </summary>
    public HospitalBehaviourController GetHospitalBehaviour(IHuman human) {
        if (_hospitalsBehaviours.ContainsKey(human)) {
            return _hospitalsBehaviours[human];
        }
        return null;
    }

    public PoliceBehaviourController GetPoliceBehaviour(IHuman human) {
        if (_policeBehaviours.ContainsKey(human)) {
            return _policeBehaviours[human];
        }
        return null;
    }

    /// <summary>
    /// The human leaves the recon list first. A hospital hold is checked before a jail hold, and
    /// only one of the two is released. The building's scheduled exit is cancelled before the human
    /// is removed from it.
    /// </summary>
    public void LetHumanFree(IHuman human) {
        _reconers.Remove(human);

        HospitalBehaviourController bHospital = GetHospitalBehaviour(human);
        if (bHospital != null) {
            bHospital.CancelSchedule(human);
            bHospital.RemoveHuman(human);
            if (_hospitalsBehaviours.ContainsKey(human)) {
                _hospitalsBehaviours.Remove(human);
            }
        }
        else {
            PoliceBehaviourController bPolice = GetPoliceBehaviour(human);
            if (bPolice != null) {
                bPolice.CancelSchedule(human);
                bPolice.RemoveHuman(human);
                if (_policeBehaviours.ContainsKey(human)) {
                    _policeBehaviours.Remove(human);
                }
            }
        }
    }

    #endregion

    #region Hire / Fire

    /// <summary>
    /// Only humans whose post is Local can be hired.
    /// </summary>
    public bool CanHireHuman(IHuman human) {
        if (human.Post.Value == HumanCharacteristic.Post.Local) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fails without side effects when the team is full. On success the human becomes Crew, the
    /// team size grows by one, and a HireHumanMessage is posted.
    /// </summary>
    public bool HireEmployee(string humanId) {
        if (!CanHire) {
            return false;
        }

        IHuman human = _humanPool.GetHuman(humanId);
        Employee employee = Employee.Create(human, HumanCharacteristic.Post.Crew);

        _teamSize.Add(1);
        AddEmployee(employee);
        Messaging.GlobalMessageBus.Post(this, new HireHumanMessage(human));
        return true;
    }

    /// <summary>
    /// An unknown ID is ignored. The human is read before Fire, so the FireHumanMessage still names
    /// them after the employee is removed.
    /// </summary>
    public void FireEmployee(string humanId) {
        Employee employee = FindEmployee(humanId, _employees);
        if (employee == null) {
            return;
        }

        IHuman human = employee.Human;
        employee.Fire();
        _teamSize.Subtract(1);
        RemoveEmployee(employee);
        Messaging.GlobalMessageBus.Post(this, new FireHumanMessage(human));
    }

    #endregion

    #region Recon

    /// <summary>
    /// The human is freed only when the wallet covers the price; the price is then taken with
    /// TrySubtract.
    /// </summary>
    public bool TryRedemption(IHuman human) {
        float redemptionPrice = GetRedemptionPrice(human);
        if (Game.Controller.User.Wallet.Currency.Value < redemptionPrice) {
            return false;
        }

        LetHumanFree(human);
        Game.Controller.User.Wallet.TrySubtract(redemptionPrice);
        return true;
    }

    /// <summary>
    /// Price scales with the hours left of a 2-hour stay, counting the current partial hour as a
    /// whole one. With 1 h 30 min left, delta = 2 - 2 = 0 and the full price is asked; with 30 min
    /// left, delta = 1 and the price is halved.
    /// </summary>
    public int GetRedemptionPrice(IHuman human) {
        // The base price is looked up by the user's current level and then scaled by the time left
        // until the stored exit time.
        var priceValue = Game.Controller.StaticData.Recon.Redemption.Prices[Game.Controller.User.Experience.CurrentLevel.Value];
        HospitalBehaviourController bHospital = GetHospitalBehaviour(human);
        // When no hospital holds the human, a jail hold is assumed, so the human must be in one of
        // the two maps.
        long exitTime = bHospital != null ? bHospital.GetExitTime(human) : GetPoliceBehaviour(human).GetExitTime(human);
        var timeSpan = TimeSpan.FromTicks(exitTime - DateTime.Now.Ticks);
        var hours = 2f;
        var delta = hours - (timeSpan.Hours + 1);
        return (int)(priceValue / (hours / (hours - delta)));
    }

    public bool ContainsEmployee(string humanId) {
        foreach (Employee employee in _employees) {
            if (employee.Human.Id == humanId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hides any shown emotion, frees the employee from its working place, and switches the post to
    /// Recon. The employee must exist.
    /// </summary>
    public void ToRecon(string humanId, ReconTypes type) {
        IEmployee employee = GetEmployee(humanId);

        HumanEmotionComponent emotion = employee.Human.GetPresenter().GetComponent<HumanEmotionComponent>();
        if (emotion) {
            emotion.HideEmotion();
        }

        DetachStaff(employee);

        employee.Human.SetPost(HumanCharacteristic.Post.Recon);

        // The cast result is used without a null check, so the behaviour must be a
        // CrewReconBehaviour once the post is Recon.
        CrewReconBehaviour crewReconBehaviour = employee.Human.Behaviour as CrewReconBehaviour;
        crewReconBehaviour.Type = type;

        _reconers.Add(employee.Human);
    }

    /// <summary>
    /// Puts a returning reconer back on Crew duty and drops them from the recon list.
    /// </summary>
    public void FromRecon(string humanId) {
        IEmployee employee = GetEmployee(humanId);
        employee.Human.SetPost(HumanCharacteristic.Post.Crew);
        _reconers.Remove(employee.Human);
    }

    /// <summary>
    /// Hospital and jail trips also end the recon membership, so Pause/ResumeRecon no longer reach
    /// these humans.
    /// </summary>
    public void ToHospital(string humanId) {
        IEmployee employee = GetEmployee(humanId);
        _reconers.Remove(employee.Human);
        employee.Human.SetPost(HumanCharacteristic.Post.Patient);
    }

    public void ToJail(string humanId) {
        IEmployee employee = GetEmployee(humanId);
        _reconers.Remove(employee.Human);
        employee.Human.SetPost(HumanCharacteristic.Post.Prisoner);
    }

    /// <summary>
    /// Places the human at the least loaded jail and stops their movement. The jail is recorded so
    /// that LetHumanFree and GetRedemptionPrice can find it. The exit time is registered together
    /// with the current tick count.
    /// </summary>
    public void PrepareToJail(string humanId, long exitTime) {
        IEmployee employee = GetEmployee(humanId);
        ICityController cityController = DependencyResolver<ICityController>.Resolve();
        var b = cityController.FindLessLoadedJail();
        Vector3 initialPosition = b.Building.GetPresenter().transform.position;
        employee.Human.SetPosition(initialPosition);
        employee.Human.GetPresenter().HumanMovementComponent.StopMove();

        _policeBehaviours[employee.Human] = b;
        b.AddHuman(employee.Human, exitTime, DateTime.Now.Ticks);

        CrewReconBehaviour crewReconBehaviour = employee.Human.Behaviour as CrewReconBehaviour;
        if (crewReconBehaviour != null) {
            crewReconBehaviour.SetPreJailState();
        }
    }

    /// <summary>
    /// Works like PrepareToJail for the least loaded hospital. The presenter's transform is also
    /// moved here, but movement is not stopped.
    /// </summary>
    public void PrepareToHospital(string humanId, long exitTime) {
        IEmployee employee = GetEmployee(humanId);
        ICityController cityController = DependencyResolver<ICityController>.Resolve();
        var behaviour = cityController.FindLessLoadedHospital();
        Vector3 initialPosition = behaviour.Building.GetPresenter().transform.position;
        employee.Human.SetPosition(initialPosition);
        employee.Human.GetPresenter().transform.position = initialPosition;

        _hospitalsBehaviours[employee.Human] = behaviour;
        behaviour.AddHuman(employee.Human, exitTime, DateTime.Now.Ticks);

        CrewReconBehaviour crewReconBehaviour = employee.Human.Behaviour as CrewReconBehaviour;
        if (crewReconBehaviour != null) {
            crewReconBehaviour.SetPreHospitalState();
        }
    }

    /// <summary>
    /// Matches a saved reconer by comparing its Controller with the human; returns null when none
    /// matches.
    /// </summary>
    public CrewReconBehaviour GetSavedReconer(IHuman human) {
        CrewReconBehaviour result = null;
        foreach (var reconer in _reconerSaved) {
            if (reconer.Controller.Equals(human)) {
                result = reconer;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// The first registered jail is kept; later calls for the same human change nothing.
    /// </summary>
    public void InitJailHuman(PoliceBehaviourController bPolice, IHuman human) {
        if (!_policeBehaviours.ContainsKey(human)) {
            _policeBehaviours[human] = bPolice;
        }
    }

    public void InitHospitalHuman(HospitalBehaviourController bHospital, IHuman human) {
        if (!_hospitalsBehaviours.ContainsKey(human)) {
            _hospitalsBehaviours[human] = bHospital;
        }
    }

    /// <summary>
    /// Only humans whose behaviour is a CrewReconBehaviour get their recon timer paused or resumed.
    /// </summary>
    public void PauseRecon() {
        foreach (IHuman human in _reconers) {
            CrewReconBehaviour reconer = human.Behaviour as CrewReconBehaviour;
            if (reconer != null) {
                reconer.PausedReconTimer();
            }
        }
    }

    public void ResumeRecon() {
        foreach (IHuman human in _reconers) {
            CrewReconBehaviour reconer = human.Behaviour as CrewReconBehaviour;
            if (reconer != null) {
                reconer.ResumeReconTimer();
            }
        }
    }

    private void AddToReconSave(CrewReconBehaviour reconer) {
        _reconerSaved.Add(reconer);
    }

    private void RemoveFromReconSave(IHuman human) {
        CrewReconBehaviour behaviour = _reconerSaved.FirstOrDefault(reconer => reconer.Controller.Equals(human));
        if (behaviour != null) {
            _reconerSaved.Remove(behaviour);
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// Each ID is looked up in the pool, wrapped with the human's stored post, and enabled. The
    /// team size is then synced to the resulting count.
    /// </summary>
    private void FillEmployeesCollection(List<string> employeesIDs, IHumanPoolController pool) {
        _employees.Clear();
        foreach (string humanId in employeesIDs) {
            IHuman human = pool.GetHuman(humanId);
            Employee employee = Employee.Create(human, human.Post.Value);
            human.SetEnabled(true);
            _employees.Add(employee);
        }

        _teamSize.Set(_employees.Count);
    }

    /// <summary>
    /// A city employee ID missing from the pool stops initialisation with an exception.
    /// </summary>
    private void FillCityEmployeesCollection(List<string> employeesIDs, IHumanPoolController pool) {
        _cityEmployees.Clear();
        foreach (string humanId in employeesIDs) {
            IHuman human = pool.GetHuman(humanId);
            if (human == null) {
                throw new InvalidOperationException(humanId + " human must be pre-set because it's city employee.");
            }

            Employee employee = Employee.Create(human, human.Post.Value);

            human.SetEnabled(true);
            _cityEmployees.Add(employee);
        }
    }

    private void FillReconEmployers() {
        foreach (Employee employee in _employees) {
            if (employee.Human.Post.Value == HumanCharacteristic.Post.Recon) {
                _reconers.Add(employee.Human);
            }
        }
    }

    /// <summary>
    /// An employee already in the team is not added twice.
    /// </summary>
    private void AddEmployee(Employee employee) {
        if (_employees.Contains(employee)) {
            return;
        }

        _employees.Add(employee);
    }

    /// <summary>
    /// A purchase adds one bonus slot; a flag going back to false removes nothing.
    /// </summary>
    private void SetPurchasedCelebrity(bool value) {
        if (!value) {
            return;
        }

        _bonusSlotsCount.Add(1);
    }

    private void RemoveEmployee(Employee employee) {
        _employees.Remove(employee);
    }

    private Employee FindEmployee(string humanId, EObservableCollection<Employee, IEmployee> collection) {
        foreach (Employee employee in collection) {
            if (employee.Human.Id == humanId) {
                return employee;
            }
        }

        return null;
    }

    /// <summary>
    /// The level is stored first, because UpdatedMaxTeamSize reads it.
    /// </summary>
    private void OnUserLevelChanged(int level) {
        _currentUserLevel = level;
        _maxTeamSize.Set(UpdatedMaxTeamSize());
    }

    public IEmployee GetEmployee(string humanId) {
        return FindEmployee(humanId, _employees);
    }

    /// <summary>
    /// Matches by human reference, while the string overload compares IDs.
    /// </summary>
    public IEmployee GetEmployee(IHuman human) {
        return _employees.Find(e => {return e.Human == human;});
    }

    public IEmployee GetCityEmployee(string humanId) {
        return FindEmployee(humanId, _cityEmployees);
    }

    public IEmployee GetCityEmployee(IHuman human) {
        return _cityEmployees.Find(e => {return e.Human == human;});
    }

    private void OnBonusSlotsChanged() {
        _maxTeamSize.Set(UpdatedMaxTeamSize());
    }

    /// <summary>
    /// The cap is the level-based size plus the bonus slots; for example, 5 at the current level
    /// plus 2 bonus slots gives 7.
    /// </summary>
    private int UpdatedMaxTeamSize() {
        int maxPureSize = _employeesData.GetMaxTeamSize(_currentUserLevel) + _bonusSlotsCount;
        return maxPureSize;
    }

    #endregion
}
