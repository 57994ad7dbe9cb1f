/*
 * Finds a conveyor's link button for the tutorial. The conveyor key is resolved through the
 * context, the presenter's link button transform is stored under ContextKey, and the button's
 * interaction component, when present, is tagged with InteractionId.
 */
using DependecyInjection;
using Behaviour;
using Core.Data;


namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("Tutorial/Warehouse")]
    public class FindConveyorLinkBtnTask : TreeNode
    {
        public string ConveyorKey;
        public string ContextKey;
        public string InteractionId;

        protected override void OnStart()
        {
            // The resolved key overwrites ConveyorKey itself, so a later start of this node begins
            // from the resolved key rather than the configured one.
            ConveyorKey = Context.EvaluateKey(ConveyorKey);
            ConveyorController conveyor = Context.Evaluate<ConveyorController>(ConveyorKey);
            ConveyorPresenter presenter = conveyor.GetPresenter();
            var go = presenter.LinkButtonGo;
            Context.Set(ContextKey, go.transform);

            InteractionUiComponent uiComponent = go.GetComponent<InteractionUiComponent>();
            if (null != uiComponent)
            {
                uiComponent.Id = InteractionId;
            }

            SetState(NodeState.Succeed);
        }

        public override NodeState Tick(float dt)
        {
            return State;
        }
    }
}
