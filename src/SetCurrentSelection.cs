/*
 * Selects a building or a human, looked up by TargetKey, through Game.Controller.Select and
 * succeeds.
 */
using System;
using Behaviour;
using Core;

[Serializable]
[CoreEditor.Category("GameActions")]
public class SetCurrentSelection : TreeNode
{
	public enum SelectionType : byte
	{
		None,
		Building,
		Human
	}
	
	#region Public properties
	public SelectionType 	Type;
	public string 			TargetKey;
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		// With Type None the target stays null, and null is what Select receives.
		ISelectable target = null;
		
		if (Type == SelectionType.Building)
		{
			target = Game.Controller.City.GetBuilding(TargetKey);
		}
		else if (Type == SelectionType.Human)
		{
			target = Game.Controller.User.Humans.GetHuman(TargetKey);
		}
		
		Game.Controller.Select(target);

		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
