/*
 * Opens the collection window on a chosen tab, creating and initialising a controller when the
 * pool has none registered. The window is shown, then every window except the current one and
 * debug info windows is hidden. Tab then selects which open call runs, passing the matching shop
 * or collection sub-tab.
 */
using Behaviour;
namespace TutorialSystem.Tasks
{
    [System.Serializable]
    [CoreEditor.Category("GameActions")]
    public class SetCollectionTabTask : TreeNode
    {
        public GameConstants.UI.CollectionWindow.TabType Tab;
        public GameConstants.UI.CollectionWindow.ShopTabType TabShop;
        public GameConstants.UI.CollectionWindow.CollectionTabType CollectionTab;

        protected override void OnStart()
        {
            var win = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow) as CollectionWindowController;
            if (win == null)
            {
                win = new CollectionWindowController(WindowsPriority.MiddlePriority);
                win.Init();
            }

            MonoSingleton<WindowsPool>.Instance.ShowWindow(win);
            MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);

            // TabShop is read only for Merchandises and CollectionTab only for Collection; any
            // other Tab value opens no tab but still succeeds.
            if (Tab == GameConstants.UI.CollectionWindow.TabType.Merchandises)
            {
                win.OpenShopTab(TabShop);
            }
            else if (Tab == GameConstants.UI.CollectionWindow.TabType.Collection)
            {
                win.OpenCollectionTab(CollectionTab);
            }
            else if (Tab == GameConstants.UI.CollectionWindow.TabType.DeadDrop)
            {
                win.OpenDeadDropTab();
            }

            SetState(NodeState.Succeed);
        }

        public override NodeState Tick(float deltaTime)
        {
            return State;
        }
    }
}
