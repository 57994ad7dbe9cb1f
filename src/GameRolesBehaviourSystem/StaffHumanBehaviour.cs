using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// A staff member at work in a building, running the tree that the building's zone names, with the
	/// building's behaviour (a grow house's, "growhouse") in its context.
	/// </summary>
	public class StaffHumanBehaviour : BaseHumanBehaviour
	{
		public StaffHumanBehaviour(HumanPresenter humanPresenter, string btResourceKey, IBuildingController building)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(btResourceKey);
			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", humanPresenter);
			_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
			_treeContext.Set("growhouse", building.Behaviour);
		}
	}
}
