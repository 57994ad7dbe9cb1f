/*
 * Closes windows through the window pool according to Action. CloseAll hides every window except
 * the listed types, and Close hides only the listed types.
 */
using System.Linq;

namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("GameActions")]
    public class ChangeWindowsStateTask : Behaviour.TreeNode
    {
        public enum ActionsType
        {
            CloseAll,
            Close,
            Open,
        }

        public ActionsType Action;
        public System.Collections.Generic.List<WindowType> Items;

        protected override void OnStart()
        {
            if (Action == ActionsType.CloseAll)
            {
                MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptTypes(Items.ToArray());
            }
            else if (Action == ActionsType.Close)
            {
                MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(Items.ToArray());
            }

            // Open has no branch above, so it changes no window; every action ends in success.
            SetState(Behaviour.NodeState.Succeed);
        }

        public override Behaviour.NodeState Tick(float deltaTime)
        {
            return State;
        }
    }
}
