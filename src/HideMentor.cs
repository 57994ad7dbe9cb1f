/*
 * Hides the mentor held by MentorController.Current and succeeds in the same call; Tick just
 * returns that state.
 */
using System;
using Behaviour;

/// <summary>
/// Скрывает наставника 
/// </summary>
[Serializable]
[CoreEditor.Category("Hints")]
public class HideMentor : TreeNode
{
	public HideMentor()
	{
	}
	
	protected override void OnStart()
	{
		MentorController mentorController = MentorController.Current;
		mentorController.HideMentor();
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float dt)
	{
		return State;
	}
}
