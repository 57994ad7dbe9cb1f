/*
 * Changes interactivity for the items listed in InitialItems, after first resolving each entry as
 * a context key. Enable and Disable go through the game's interaction service. RunTimeDisable
 * looks each resolved key up as a GameObject and switches off its interaction UI component
 * directly. The node then succeeds within OnStart.
 */
using DependecyInjection;
using Behaviour;
using System.Linq;
using Core.Data;


[System.Serializable]
[CoreEditor.Category("GameActions")]
public class SetInteractable : TreeNode
{
    public enum ActionTypes : byte
    {
        Enable = 0,
        Disable,
        DisableAll,
        RunTimeDisable,
        Visible,
        Invisible
    }


    public ActionTypes ActionType;
    public System.Collections.Generic.List<string> InitialItems;

    public string ContextKey;

    protected override void OnStart()
    {
        var parsedKeys = InitialItems.Select(i => Context.EvaluateKey(i)).ToArray();

        switch (ActionType)
        {
            case ActionTypes.Disable:
                Game.Interaction.DisableInteractive(parsedKeys);
                break;
            case ActionTypes.Enable:
                Game.Interaction.EnableInteractive(parsedKeys);
                break;
            case ActionTypes.RunTimeDisable:
                foreach (string itemKey in parsedKeys)
                {
                    UnityEngine.GameObject item = Context.Evaluate<UnityEngine.GameObject>(itemKey);
                    var uiComponent = item.GetComponent<InteractionUiComponent>();
                    uiComponent.IsInteractive.Set(false, true);
                }
                break;


        }
        // Action types without a case above, such as DisableAll, Visible or Invisible, change
        // nothing and still reach success.
        SetState(NodeState.Succeed);
    }

    public override NodeState Tick(float deltaTime)
    {
        return State;
    }
}
