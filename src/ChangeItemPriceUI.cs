/// <summary>
/// Sets the displayed price of one equipment item in the collection window's shop presenter, and
/// can first take that price from the shared context. The node finishes inside OnStart, so Tick
/// only reports the stored state.
/// </summary>
[System.Serializable]
public class ChangeItemPriceUI : Behaviour.TreeNode
{
    public string ItemKey;
    public string ItemContextKey;
    public int Price;
    public bool IsReadFromContext;

    protected override void OnStart()
    {
        // When IsReadFromContext is set, the context value under ItemContextKey replaces the
        // serialized Price before it is applied.
        if (IsReadFromContext)
            Price = Game.Controller.Context.Evaluate<int>(ItemContextKey);

        SetState(Behaviour.NodeState.Running);

        var cWController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow) as CollectionWindowController;
        // If no collection window controller is registered, the node still succeeds without
        // changing any price.
        if (cWController == null)
        {
            SetState(Behaviour.NodeState.Succeed);
            return;
        }
        var presenter = cWController.GetPresenter();
        var presenterForItemShowing = presenter.GetItemsShopWindowsPresentersByType(ItemsShopWindowPresenter.eItemType.Equipment);

        presenterForItemShowing.SetItemPrice(ItemKey, Price);

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
