/*
 * Turns dragging on or off for the active human whose id is HumanKey after context evaluation,
 * then succeeds.
 */
using System;
using Behaviour;
using Core;
using Core.Data;

namespace TutorialSystem.Tasks
{
    [Serializable]
    [CoreEditor.Category("Humans")]
    public class SetHumanDraggable : TreeNode
    {
        #region Public properties

        public string HumanKey;
        public bool IsDraggable;
        #endregion

        #region Overrides

        protected override void OnStart()
        {
            var presenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.GetActiveHumanForID(Context.EvaluateKey(HumanKey));
            // Both the drag controller's IsInteractive value and the presenter's own draggable
            // flag are set to IsDraggable, so the two stay in step.
            presenter.DragController.IsInteractive.Set(IsDraggable, false);
            presenter.SetDraggable(IsDraggable);
            SetState(NodeState.Succeed);
        }

        public override NodeState Tick(float deltaTime)
        {
            return State;
        }

        #endregion
    }
}
