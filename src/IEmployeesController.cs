/*
 * The user's team. Employees and city employees are observable collections, and team size is shown
 * against a maximum. Hiring, firing and lookups work by human id or by IHuman. Employees are
 * attached to and detached from working places, or sent to recon, jail or hospital; the Prepare
 * methods take an exit time as a long. Humans in jail or hospital are set up with the police or
 * hospital behaviour that holds them, and can be let free or redeemed for a price. Recon loot is
 * collected from a CrewReconBehaviour.
 */
using System.Collections.ObjectModel.Extensions;
using GameRolesBehaviourSystem;

public interface IEmployeesController
{
    IObservableReadonlyCollection<IEmployee> Employees { get; }

    IObservableReadonlyCollection<IEmployee> CityEmployees { get; }

    IReadOnlyProperty<int> TeamSize { get; }

    IReadOnlyProperty<int> MaxTeamSize { get; }

    bool CanHire { get; }

    bool CanHireHuman(IHuman human);

    bool HireEmployee(string humanId);

    void FireEmployee(string humanId);

    bool ContainsEmployee(string humanId);

    IEmployee GetEmployee(string humanId);

    IEmployee GetEmployee(IHuman human);

    IEmployee GetCityEmployee(string humanId);

    IEmployee GetCityEmployee(IHuman human);

    bool CanAttach(IEmployee e);

    void AttachStaff(IEmployee e, IWorkingPlace place);

    void DetachStaff(IEmployee e);

    void ToRecon(string humanId, ReconTypes type);

    void ToJail(string humanId);

    void ToHospital(string humanId);

    void PrepareToJail(string humanId, long exitTime);

    void PrepareToHospital(string humanId, long exitTime);

    void InitJailHuman(PoliceBehaviourController bPolice, IHuman human);

    void InitHospitalHuman(HospitalBehaviourController bHospital, IHuman human);

    void LetHumanFree(IHuman human);

    bool TryRedemption(IHuman human);

    int GetRedemptionPrice(IHuman human);

    void CollectReconLoot(CrewReconBehaviour reconer);
}
