/*
 * Behaviour-tree node that, when started, passes IsActive to the in-game HUD controller to set the
 * menu buttons' activity, then succeeds immediately.
 */
using System.Runtime.CompilerServices;
using Behaviour;
using CoreEditor;
using UnityEngine;

[Category("GameActions")]
public class SetMenuButtonsActivityTask : TreeNode
{
    protected override void OnStart()
    {
        Game.Controller.InGameHUDController.SetMenuButtonsActivity(this.IsActive);
        this.SetState(NodeState.Succeed);
    }

    public override NodeState Tick(float deltaTime)
    {
        return base.State;
    }

    /// <summary>
    /// Read only in OnStart, so changing it later has no effect until the node starts again.
    /// </summary>
    public bool IsActive;
}
