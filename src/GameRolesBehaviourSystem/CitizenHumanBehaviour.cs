using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// A citizen walking from crossing to crossing. A crossing walk already under way may be handed
	/// in; otherwise the citizen starts from the crossing nearest to it.
	/// </summary>
	public class CitizenHumanBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "citizen_bt";

		public CitizenHumanBehaviour(HumanPresenter humanPresenter, CitizenCrossRoadBehaviour crossRoadBehaviour = null)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", humanPresenter);
			_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
			_treeContext.Set("HumanCrossRoad", crossRoadBehaviour ?? new CitizenCrossRoadBehaviour());
		}
	}
}
