/*
 * Picks a sell-house row in the open warehouse linking window for the tutorial. Only rows with
 * sell-house linking data are considered. With a key set, the row linked to the sell-house
 * resolved from the context is chosen; without one, the first row whose sell-house the delivery
 * controller reports as unlinked is chosen. The row is tagged with InteractionId when it has an
 * interaction component and is stored under ContextKey.
 */
using System.Linq;
using DependecyInjection;
using Behaviour;
using Core.Data;

namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("Tutorial/Warehouse")]
    public class FindSellhouseInLinkWindowTask : TreeNode
    {
        public string SellhouseKey;
        public string ContextKey;
        public string InteractionId;

        [System.NonSerialized]
        private ICityDeliveryController _delivery;

        protected override void OnStart()
        {
            // The key is resolved before the empty check below, and the result replaces
            // SellhouseKey on the node.
            SellhouseKey = Context.EvaluateKey(SellhouseKey);
            _delivery = DependencyResolver<ICityDeliveryController>.Resolve();
            var win = MonoSingleton<WindowsPool>.Instance.CurrentWindow.Value as WarehouseLinkingWindowController;
            if (win == null)
            {
                SetState(NodeState.Failed);
                return;
            }
            var presenter = win.Presenter;

            // Rows without link data or without sell-house linking are dropped here, so the
            // lambdas below can dereference both safely.
            var items = presenter.LinkingItems.Where(i => i.LinkUiData != null && i.LinkUiData.SellHousesLinking != null)
                .ToArray();

            WarehouseLinkingItemPresenter linkItem = null;

            if (!string.IsNullOrEmpty(SellhouseKey))
            {
                var sellhouse = Context.Evaluate<ISellHouseBehaviour>(SellhouseKey);
                linkItem = items.FirstOrDefault(i => i.LinkUiData.SellHousesLinking.BuildingLinkTo == sellhouse);
            }
            else
            {
                linkItem = items.FirstOrDefault(i => IsUnlinkedWarehouse(i.LinkUiData.SellHousesLinking.BuildingLinkTo));
            }

            if (linkItem == null)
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

        private bool IsUnlinkedWarehouse(ISellHouseBehaviour sellhouse)
        {
            return _delivery.ConveyorToSellhouse.IsLinked(sellhouse) == false;
        }

        public override NodeState Tick(float dt)
        {
            return State;
        }
    }
}
