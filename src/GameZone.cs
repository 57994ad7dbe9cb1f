using GameConstants;
using GameRolesBehaviourSystem;
using UnityEngine;

/// <summary>
/// An area of the city that hands the humans inside it a behaviour; outside any zone a human is a
/// citizen walking the streets.
/// </summary>
public class GameZone : MonoBehaviour
{
	[SerializeField]
	private BuildingConstants.BuildingZone _type;

	[SerializeField]
	private string _staffBehaviourKey;

	public BuildingConstants.BuildingZone Type
	{
		get { return _type; }
	}

	public static IHumanBehaviour GetDefaultBehaviour(HumanPresenter humanPresenter)
	{
		return new CitizenHumanBehaviour(humanPresenter);
	}

	/// <summary>
	/// A building's zone hands its staff their work: a radio station's staff its own behaviour, a working
	/// Staff member the tree that the scene names; everyone else walks as a citizen.
	/// </summary>
	public virtual IHumanBehaviour GetHumanBehavior(HumanPresenter humanPresenter)
	{
		var building = GetComponentInParent<BuildingPresenter>();
		if (building != null && building.Controller.ContainsEmployee(humanPresenter.Controller))
		{
			var radio = building.Behaviour as RadioStationBehaviourPresenter;
			if (radio != null)
			{
				return new RadioStationStaffBehaviour(humanPresenter, radio);
			}
			if (!string.IsNullOrEmpty(_staffBehaviourKey) && humanPresenter.Controller.Post.Value == HumanCharacteristic.Post.Staff)
			{
				return new StaffHumanBehaviour(humanPresenter, _staffBehaviourKey, building.Controller);
			}
		}
		return GetDefaultBehaviour(humanPresenter);
	}

	protected void OnTriggerEnter(Collider other)
	{
		var human = other.GetComponentInParent<HumanPresenter>();
		if (human != null && enabled)
		{
			human.BehaviourComponent.GameZoneEnter(this);
		}
	}

	protected void OnTriggerExit(Collider other)
	{
		var human = other.GetComponentInParent<HumanPresenter>();
		if (human != null)
		{
			human.BehaviourComponent.GameZoneExit(this);
		}
	}
}
