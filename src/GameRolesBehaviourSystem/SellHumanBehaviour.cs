/*
 * Runs the seller tree for one staff member, with the human's presenter, its movement and
 * animation components and the cashbox's trade controller in the context.
 */
using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// A staff member selling at a cashbox of a sell house.
	/// </summary>
	public class SellHumanBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "bt_seller_tree";

		public SellHumanBehaviour(HumanPresenter humanPresenter, CashboxController cashbox)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", humanPresenter);
			_treeContext.Set("HumanMovementComponent", humanPresenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", humanPresenter.AnimationComponent);
			// The tree reaches the cashbox only through this trade controller, under the key the
			// customer tree also uses.
			_treeContext.Set("TradeController", cashbox.Trading);
		}
	}
}
