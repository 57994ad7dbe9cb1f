/*
 * Looks up a human by HumanKey and compares its current post with the configured post. It then
 * finishes at once with Succeed or Failed, and Tick only reports that stored state.
 */
using System;
using Behaviour;
using Core;
using Core.Data;

[Serializable]
public class CheckPostTask : TreeNode
{
	#region Public properties

	public string HumanKey;
	public HumanCharacteristic.Post post;
	public bool CheckValueTrue = false;

	#endregion

	public CheckPostTask()
	{
	}

	#region Overrides

	protected override void OnStart()
	{
		var human = Game.Controller.User.Humans.GetHuman(HumanKey);
		var res = false;
		
		if (human.Post.Value == post)
		{
			res = true;
		}

		// CheckValueTrue picks the expected outcome: true succeeds on a match, and false succeeds
		// on a mismatch.
		var result = (res == CheckValueTrue);

		SetState(result ? NodeState.Succeed : NodeState.Failed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
