using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// Takes the human off the streets and back to the pool.
	/// </summary>
	public class DestroyHumanBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "destroy_human_bt";

		public DestroyHumanBehaviour(HumanPresenter humanPresenter)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", humanPresenter);
			_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
		}
	}
}
