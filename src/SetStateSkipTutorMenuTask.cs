/*
 * Shows or hides the tutorial manager's menu depending on MenuState, and succeeds at once. The
 * manager is fetched from the context under a fixed key.
 */
using TutorialSystem;

[System.Serializable]
[CoreEditor.Category("Tutotial/Internal")]
public class SetStateSkipTutorMenuTask : Behaviour.TreeNode
{

    public bool MenuState;

    protected override void OnStart()
    {
        TutorialManager manager = Context.Evaluate<TutorialManager>("TutorialManager");

        if (MenuState)
        {
            manager.MenuController.Show();
        }
        else
        {
            manager.MenuController.Hide();
        }

        SetState(Behaviour.NodeState.Succeed);

    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
