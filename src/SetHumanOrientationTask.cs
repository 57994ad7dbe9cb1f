/*
 * Sets the target human's orientation to the configured value and succeeds on the first tick.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
[Category("Human Behaviour")]
public class SetHumanOrientationTask : HumanTask
{
	public HumanUtilities.Orientation Orientation = HumanUtilities.Orientation.LeftFront;	
	
	public override NodeState Tick(float deltaTime)
	{
		_target.Orientation.Set(Orientation, false);
		return SetState(NodeState.Succeed);
	}

}
