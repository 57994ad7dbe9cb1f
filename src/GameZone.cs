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

	public BuildingConstants.BuildingZone Type
	{
		get { return _type; }
	}

	public static IHumanBehaviour GetDefaultBehaviour(HumanPresenter humanPresenter)
	{
		return new CitizenHumanBehaviour(humanPresenter);
	}

	public virtual IHumanBehaviour GetHumanBehavior(HumanPresenter humanPresenter)
	{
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
