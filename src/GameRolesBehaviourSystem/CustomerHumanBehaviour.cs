/*
 * Builds a customer's tree from a resource key and fills its context with the human's presenter
 * and components, the sell house, its queue and its trade controller. The public constructor
 * chains to the protected one, so the tree exists before Init fills the context; a subclass can
 * pass its own key and then call Init itself. Deactivate stops the tree first, then fails any
 * trade this human is customer of and takes it out of the queue.
 */
using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// A customer of a sell house: its tree queues at a cashbox, trades and leaves. Deactivated
	/// midway, it gives up its trade and its place in the queue.
	/// </summary>
	public class CustomerHumanBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "bt_customer_tree";

		private IHuman _human;
		private QueueComponent _queueComponent;
		private TradeController _tradeController;

		public CustomerHumanBehaviour(HumanPresenter presenter, BuildingPresenter sellhousePresenter, QueueComponent queueComponent, TradeController tradeController) : this(_btResourceKey)
		{
			Init(presenter, sellhousePresenter, queueComponent, tradeController);
		}

		/// <summary>
		/// Creates only the tree; until Init runs, _treeContext stays null and Activate would start
		/// the tree without a context.
		/// </summary>
		protected CustomerHumanBehaviour(string btKey)
		{
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(btKey);
		}

		protected void Init(HumanPresenter presenter, BuildingPresenter sellhousePresenter, QueueComponent queueComponent, TradeController tradeController)
		{
			_human = presenter.Controller;
			_queueComponent = queueComponent;
			_tradeController = tradeController;

			_treeContext = new DynamicContext();
			_treeContext.Set("HumanPresenter", presenter);
			_treeContext.Set("HumanMovementComponent", presenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", presenter.AnimationComponent);
			_treeContext.Set("BuildingPresenter", sellhousePresenter);
			_treeContext.Set("BuildingQueueComponent", queueComponent);
			_treeContext.Set("TradeController", tradeController);
		}

		public override void Deactivate()
		{
			base.Deactivate();

			// Only a trade whose customer is this human is stopped, so a cashbox serving someone
			// else is left alone.
			if (_tradeController != null && _tradeController.Customer == _human)
			{
				_tradeController.StopTrading(TradeResults.Fail, false);
			}

			if (_queueComponent != null && _queueComponent.Controller != null && _queueComponent.Controller.Contains(_human))
			{
				_queueComponent.Controller.TryRemoveFromQueue(_human);
			}
		}
	}
}
