/// <summary>
/// Tutorial rule that passes while the collection window shows its Shop tab. It follows the pool's
/// current window until a collection window appears. It then stops following it, subscribes to tab
/// changes and checks the current tab at once, so a window already on Shop passes. OnStop removes
/// the tab handler.
/// </summary>
public class ShopEnteringRule : BaseTutorialRule
{
	CollectionWindowController _collController;
	bool _isReady;

	protected override void OnStart ()
	{
		MonoSingleton<WindowsPool>.Instance.CurrentWindow.Bind (HandleOpenWindow);
	}
	
	public override bool Update ()
	{
		return _isReady;
	}
	
	protected override void OnStop ()
	{
		if (_collController != null) {
			_collController.CurrentTab.ValueChanged -= CurrentTab_ValueChanged;
			_collController = null;
		}
	}
	
	private void HandleOpenWindow(BaseWindowController controller)
	{
		if (controller == null) {
			return;
		}
		if (controller is CollectionWindowController) {
			MonoSingleton<WindowsPool>.Instance.CurrentWindow.Detach(HandleOpenWindow);
			_collController = controller as CollectionWindowController;
			_collController.CurrentTab.ValueChanged  += CurrentTab_ValueChanged;
			CurrentTab_ValueChanged(_collController.CurrentTab.Value);
		}
	}
	
	void CurrentTab_ValueChanged (GameConstants.UI.CollectionWindow.TabType type)
	{
		_isReady = type == GameConstants.UI.CollectionWindow.TabType.Shop;
	}
}
