/*
 * Assigns the behaviour held in Behaviour to the active human whose id is HumanKey after context
 * evaluation, then succeeds.
 */
using System;
using Behaviour;
using Core.Data;

[Serializable]
[CoreEditor.Category("Human")]
public class SetHumanBehaviour : TreeNode
{
	public string HumanKey;

	/// <summary>
	/// Behaviour is not serialized, so it holds a value only when set in code.
	/// </summary>
	[NonSerialized]
	public IHumanBehaviour Behaviour;
	
	public SetHumanBehaviour()
	{
	}
	
	#region Overrides
	
	protected override void OnStart()
	{
		// HumanKey is overwritten with its evaluated form, so a second start evaluates the already
		// evaluated key.
		HumanKey = Context.EvaluateKey(HumanKey);
		
		var presenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.GetActiveHumanForID(HumanKey);
		
		presenter.BehaviourComponent.SetBehaviour(Behaviour);
	
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
