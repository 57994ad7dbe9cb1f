/*
 * Camera node whose Tick sets Succeed and returns it on the first call.
 */
using Behaviour;
using CoreEditor;
using System;

[Serializable]
[Category("GameCamera")]
public class FocusMainCamera: TreeNode
{
    public string TargetKey;

    public override NodeState Tick (float dt)
    {
        return SetState(NodeState.Succeed);
    }
}
