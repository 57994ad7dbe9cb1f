/*
 * Picks a row with grow-house linking data in the open warehouse linking window, tags it with
 * InteractionId when it has an interaction component and stores it under ContextKey. With
 * WarehouseId set, the row whose target building has that id is chosen. Without it, the first row
 * whose warehouse is not yet linked is chosen, falling back to the first row.
 */
using System.Linq;
using DependecyInjection;
using Behaviour;

namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("Tutorial/Warehouse")]
    public class FindWarehouseInLinkWindowTask : TreeNode
    {
        public string WarehouseId;
        public string ContextKey;
        public string InteractionId;

        [System.NonSerialized]
        private ICityDeliveryController _delivery;

        protected override void OnStart()
        {
            _delivery = DependencyResolver<ICityDeliveryController>.Resolve();

            var win = MonoSingleton<WindowsPool>.Instance.CurrentWindow.Value as WarehouseLinkingWindowController;
            if (win == null)
            {
                SetState(NodeState.Failed);
                return;
            }
            var presenter = win.Presenter;

            // The filter is lazy, so each FirstOrDefault below runs it again over LinkingItems.
            var items = presenter.LinkingItems.Where(i => i.LinkUiData != null && i.LinkUiData.GrowHousesLinking != null);
            WarehouseLinkingItemPresenter linkItem = null;

            if (!string.IsNullOrEmpty(WarehouseId))
            {
                linkItem = items.FirstOrDefault(i => i.LinkUiData.GrowHousesLinking.BuildingLinkTo.Building.Id == WarehouseId);
            }
            else
            {
                linkItem = items.FirstOrDefault(i => IsUnlinkedWarehouse(i.LinkUiData.GrowHousesLinking.BuildingLinkTo));
                // When every warehouse is already linked, the first row is used instead, so in
                // this branch the node fails only if no row has grow-house linking data.
                if (null == linkItem)
                {
                    linkItem = items.FirstOrDefault();
                }
            }

            if (null == linkItem)
            {
                SetState(NodeState.Failed);
                return;
            }

            var interactableUI = linkItem.GetComponent<InteractionUiComponent>();
            if (null != interactableUI)
            {
                interactableUI.Id = InteractionId;
            }

            Context.Set(ContextKey, linkItem);

            SetState(NodeState.Succeed);
        }

        public override NodeState Tick(float dt)
        {
            return State;
        }

        private bool IsUnlinkedWarehouse(IWarehouseBehaviour warehouse)
        {
            // This uses the delivery controller resolved in OnStart, so it only works after that
            // call.
            var result = _delivery.GrowhouseToWarehouse.IsLinked(warehouse);
            return result == false;
        }
    }
}
