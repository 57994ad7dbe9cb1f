/*
 * Finds the staff window entry for the employee whose human id equals EmployerId, tags its
 * interaction component with InteractionId and stores the entry under ContextKey. The current
 * window must be a staff window. A different window, no matching entry or an entry without an
 * interaction component fails the node; otherwise it succeeds.
 */
using System.Linq;
using DependecyInjection;
using Behaviour;


namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("GameActions")]
    public class FindEmployerInStaffWindowTask : TreeNode
    {
        public string EmployerId;
        public string ContextKey;
        public string InteractionId;

        protected override void OnStart()
        {
            var win = MonoSingleton<WindowsPool>.Instance.CurrentWindow.Value as StaffWindowController;
            if (win == null)
            {
                SetState(NodeState.Failed);
                return;
            }
            var win1 = win.Presenter;

            var personasWidgets = win1.StaffPresenters;
            // The first entry with a matching id is taken, so duplicate ids resolve to the earlier
            // one in StaffPresenters.
            var person = personasWidgets.FirstOrDefault(i => i.Employee.Human.Id == EmployerId);
            if (person == null)
            {
                SetState(NodeState.Failed);
                return;
            }

            var interactableUI = person.GetComponent<InteractionUiComponent>();
            if (interactableUI == null)
            {
                SetState(NodeState.Failed);
                return;
            }
            interactableUI.Id = InteractionId;

            Context.Set(ContextKey, person);

            SetState(NodeState.Succeed);
        }

        public override NodeState Tick(float dt)
        {
            return State;
        }
    }
}
