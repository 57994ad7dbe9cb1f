using System.Collections.Generic;
using GameRolesBehaviourSystem;

/// <summary>
/// Behaviour for tutorial customer that goes to sellhouse
/// </summary>
public class TutorialCustomerBehaviour : CustomerHumanBehaviour
{
	/// <summary>
	/// Key passed to the base constructor for every tutorial customer.
	/// </summary>
	private const string btKey = "bt_tutorial_customer_tree";
	
	/// <summary>
	/// Initializes a new instance of the <see cref="T:TutorialCustomerBehaviour"/> class.
	/// </summary>
	/// <param name="presenter">Presenter.</param>
	/// <param name="sellhousePresenter">Sellhouse presenter.</param>
	/// <param name="queueComponent">Queue component.</param>
	/// <param name="tradeController">Trade controller.</param>
	public TutorialCustomerBehaviour(HumanPresenter presenter, BuildingPresenter sellhousePresenter, QueueComponent queueComponent, TradeController tradeController) :base(btKey)
	{
		// Runs after the base constructor has taken the key. It wires the human to the given
		// sellhouse, queue and trade controller.
		Init(presenter, sellhousePresenter, queueComponent, tradeController);
	}
} // class TutorialCustomerBehaviour
