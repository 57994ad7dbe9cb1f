/*
 * Replaces the demand context of the customer behind the HumanPresenter stored under
 * TargetHumanKey with the IDemandContext stored under DemandContextKey, then succeeds.
 */
using System;
using Behaviour;
using Core.Data;
using TutorialSystem;

namespace TutorialSystem.Tasks
{
	[Serializable]
	public class OverrideCustomerDemandTask : TreeNode
	{
		#region Public properties

		public string TargetHumanKey;
		public string DemandContextKey;

		#endregion
		
		public OverrideCustomerDemandTask()
		{
		}
		
		protected override void OnStart()
		{
			var presenter = Context.Evaluate<HumanPresenter>(TargetHumanKey);
			// The node fails when the presenter's controller is not a HumanEntity, because the
			// as-cast then gives null.
			var customer = presenter.Controller as HumanEntity;

			if (customer == null)
			{
				SetState(NodeState.Failed);
				return;
			}
			
			var demand = Context.Evaluate<IDemandContext>(DemandContextKey);
			
			customer.OverideDemandContext(demand);
			
			SetState(NodeState.Succeed);
		}

		public override NodeState Tick(float deltaTime)
		{
			return State;
		}
	}
}
