/*
 * Chooses a behaviour from the human's post and falls back to GameZone whenever the sell house
 * presenter or a suitable cashbox is missing.
 */
using System.Linq;
using GameRolesBehaviourSystem;
using UnityEngine;

/// <summary>
/// The zone of a sell house: its own staff sell at their cashboxes, passers-by become customers of
/// the cashbox with the shortest queue, anyone else keeps the default behaviour.
/// </summary>
public class SellHouseGameZone : GameZone
{
	[SerializeField]
	protected BuildingPresenter _buildingPresenter;

	[SerializeField]
	protected SellHouseBehaviourPresenter _sellBuildingBehaviourPresenter;

	public SellHouseBehaviourPresenter BehaviourPresenter
	{
		get { return _sellBuildingBehaviourPresenter; }
	}

	protected void Awake()
	{
		// Unset references are filled from the hierarchy: the building above first, then the
		// behaviour presenter under it, inactive children included.
		if (_buildingPresenter == null)
		{
			_buildingPresenter = GetComponentInParent<BuildingPresenter>();
		}

		if (_sellBuildingBehaviourPresenter == null && _buildingPresenter != null)
		{
			_sellBuildingBehaviourPresenter = _buildingPresenter.GetComponentInChildren<SellHouseBehaviourPresenter>(true);
		}
	}

	public override IHumanBehaviour GetHumanBehavior(HumanPresenter humanPresenter)
	{
		if (_sellBuildingBehaviourPresenter == null)
		{
			return base.GetHumanBehavior(humanPresenter);
		}

		var human = humanPresenter.Controller;
		var post = human.Post.Value;
		// A staff member of another building matches neither branch and gets the default
		// behaviour, not the customer one.
		if (post == HumanCharacteristic.Post.Staff && _buildingPresenter.Staff.Any(s => s.Human == human))
		{
			// Null only when no cashbox is bound.
			var place = _sellBuildingBehaviourPresenter.GetCashboxForEmploye(human);
			if (place != null)
			{
				return new SellHumanBehaviour(humanPresenter, place.Controller);
			}
		}
		else if (post == HumanCharacteristic.Post.None || post == HumanCharacteristic.Post.Customer)
		{
			// The cashbox is picked when the behaviour is created, so the queue lengths at that
			// moment decide it.
			var cashbox = _sellBuildingBehaviourPresenter.GetCashboxWithMinQueue();
			if (cashbox != null)
			{
				// The customer queues at that cashbox's scene queue and trades through its
				// controller's trading.
				return new CustomerHumanBehaviour(humanPresenter, _buildingPresenter, cashbox.QueueComponent, cashbox.Controller.Trading);
			}
		}

		return base.GetHumanBehavior(humanPresenter);
	}
}
