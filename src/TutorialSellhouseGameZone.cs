using System.Linq;
using GameRolesBehaviourSystem;
using TutorialSystem;
using UnityEngine;

/// <summary>
/// Game zone for tutorial purposes
/// </summary>
public class TutorialSellhouseGameZone : SellHouseGameZone, ITutorialGameZone
{
	[SerializeField]
	private TutorialContextElement _contextElement;

	/// <summary>
	/// Original game zone that will be overriden by tutorial
	/// </summary>
	[SerializeField]
	private SellHouseGameZone _originalGameZone;

	/// <summary>
	/// Tutor human that will take actions in this zone
	/// </summary>
	public string HumanName { get; set; }

	protected void Start()
	{
		_contextElement.Start(this);
		// The tutorial collider starts off, so this zone takes no input until OverrideOriginalZone
		// runs.
		GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Makes this game zone working instead of original one
	/// </summary>
	public void OverrideOriginalZone()
	{
		// Both the original component and its collider are turned off so only this zone reacts.
		// RestoreOriginalZone reverses the same three steps.
		GetComponent<Collider>().enabled = true;
		_originalGameZone.enabled = false;
		_originalGameZone.GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Makes original game zone working instead of tutorial
	/// </summary>
	public void RestoreOriginalZone()
	{
		GetComponent<Collider>().enabled = false;
		_originalGameZone.enabled = true;
		_originalGameZone.GetComponent<Collider>().enabled = true;
	}

	/// <inheritdoc />
	public override IHumanBehaviour GetHumanBehavior(HumanPresenter humanPresenter)
	{
		// Only the human named in HumanName gets the scripted customer behaviour, served at the
		// first cashbox. Cashboxes must hold at least one entry.
		if (humanPresenter.Name == HumanName)
		{
			var cashbox = _sellBuildingBehaviourPresenter.Cashboxes[0];
			return new TutorialCustomerBehaviour(humanPresenter, _buildingPresenter, cashbox.QueueComponent,cashbox.Controller.Trading);
		}
		if(humanPresenter.Controller.Post.Value == HumanCharacteristic.Post.Staff)
		{
			// Staff members who are not on this building's staff list fall back to plain citizen
			// behaviour.
			if (_buildingPresenter.Staff.FirstOrDefault(s => s.Human == humanPresenter.Controller) != null)
			{
				var cashbox = _sellBuildingBehaviourPresenter.GetCashboxForEmploye(humanPresenter.Controller);
				return new SellHumanBehaviour(humanPresenter, cashbox.Controller);
			}
			return new CitizenHumanBehaviour(humanPresenter);
		}

		return new CitizenHumanBehaviour(humanPresenter);
	}
}
