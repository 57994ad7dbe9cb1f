/*
 * Builds a flat, serializable snapshot of one human's name, stats and staffed building for use as
 * a sortable list row. Create copies these values once, while BuildingIdValue reads the live
 * behaviour and employee controllers each time it is read.
 */
using System;
using UnityEngine;

[Serializable]
[SortableListElement]
public class EmployeeInfo
{
    public IHuman human { get; private set; }

	public string Name;
	public string BuildingId;
	public string BuildingName;
	public int Strength;
	public int Speed;
	public int Intelligence;
	public int Charism;

	/// <summary>
	/// Returns "Recon" if the human has a crew recon behaviour, or if the employees controller
	/// reports a hospital or police behaviour for them. Otherwise it returns the stored BuildingId,
	/// which is empty when no building was found. Only Create sets human, so reading this on any
	/// other instance dereferences a null human.
	/// </summary>
	public string BuildingIdValue
	{
		get
		{
            GameRolesBehaviourSystem.CrewReconBehaviour crewReconBehaviour = human.Behaviour as GameRolesBehaviourSystem.CrewReconBehaviour;
            if (crewReconBehaviour != null)
            {
                return "Recon";
            }
            EmployeesController employeesController = Game.Controller.User.Employees as EmployeesController;
            HospitalBehaviourController behaviourReference = employeesController.GetHospitalBehaviour(human);
            if (behaviourReference != null)
            {
                return "Recon";
            }
            PoliceBehaviourController policeBehaviourController = employeesController.GetPoliceBehaviour(human);
            if (policeBehaviourController != null)
            {
                return "Recon";
            }
            return BuildingId;
        }
	}

	public static EmployeeInfo Create(IHuman human)
	{
		var info = new EmployeeInfo();
        info.human = human;
		info.Name = human.DisplayName;
		info.Strength = human.Strength.Value;
		info.Speed = human.Speed.Value;
		info.Intelligence = human.Intelligence.Value;
		info.Charism = human.Charisma.Value;

		// A human who staffs no building gets an empty id and the display name "None".
		var buildingController = MonoSingleton<ViewController>.Instance.CityPresenter.GetBuildingWithStaff(human);
		if (buildingController == null)
		{
			info.BuildingId = string.Empty;
			info.BuildingName = "None";
		}
		else
		{
			info.BuildingId = buildingController.Id;
			info.BuildingName = buildingController.DisplayName;
		}
		
		return info;
	}
}
