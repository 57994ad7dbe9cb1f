using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// Walks the tutorial human to the nearest destroy zone and removes it there.
	/// </summary>
	public class DestroyTutorialBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "destroy_tutorial_bt";

		public DestroyTutorialBehaviour(HumanPresenter humanPresenter)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", humanPresenter);
			_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
		}
	}
}
