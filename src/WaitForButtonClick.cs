/*
 * Waits for a click on the button presenter attached to the transform stored in the context under
 * ButtonId. On the first click it unsubscribes and then succeeds.
 */
using UnityEngine;

using Behaviour;

[System.Serializable]
[CoreEditor.Category("GameActions")]
public class WaitForButtonClick : TreeNode
{
    public string ButtonId;

    [System.NonSerialized]
    private UIButtonPresenter _button;

    protected override void OnStart()
    {
        var item = Context.Evaluate<Transform>(ButtonId);
        _button = item.GetComponent<UIButtonPresenter>();
        _button.Command().Clicked += OnButtonClickHandler;
    }

    private void OnButtonClickHandler(ViewPresenter button)
    {
        _button.Command().Clicked -= OnButtonClickHandler;
        SetState(NodeState.Succeed);
    }

    public override NodeState Tick(float deltaTime)
    {
        return State;
    }
}
