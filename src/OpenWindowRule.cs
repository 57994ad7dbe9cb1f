/*
 * Tutorial rule with two modes chosen by WindowsRuleType. OpenWindow is ready while the pool's
 * current window has type WindowType, and follows the current-window property when not ready at
 * start. CloseAll starts ready when no window is current or the current one is in
 * ExceptWindowsType. It then tracks windows shown after start: any show clears the flag, and a
 * hide that leaves the list empty sets it. OnStop detaches, unsubscribes and clears the list.
 */
using System.Collections.Generic;
using Behaviour;

public enum WindowRuleType
{
	OpenWindow,
	CloseAll
}

public class OpenWindowRule : BaseTutorialRule
{
	public WindowType WindowType;
	public WindowRuleType WindowsRuleType;
	bool _isReady;
	IReadOnlyProperty<BaseWindowController> _currentWindow;
	public List<WindowType> ExceptWindowsType = new List<WindowType>();
	readonly List<WindowType> _openWindowsType = new List<WindowType>();
	
	protected override void OnStart ()
	{
		_currentWindow = MonoSingleton<WindowsPool>.Instance.CurrentWindow;
		
		if (WindowsRuleType == WindowRuleType.OpenWindow)
		{
			_isReady = _currentWindow.Value != null && _currentWindow.Value.Type == WindowType;	
			if (!_isReady) 
			{
				_currentWindow.Bind (HandleOpenWindow);
			}	
		} 
		else if (WindowsRuleType == WindowRuleType.CloseAll)
		{
			_isReady = _currentWindow.Value == null;
			if (!_isReady) {
				foreach (var windowType in ExceptWindowsType)
				{
					if (_currentWindow.Value.Type == windowType)
					{
						_isReady = true;
						break;
					}
				}
			}
			// Removing the handlers before adding them keeps one subscription each if OnStart runs
			// again without OnStop.
			MonoSingleton<WindowsPool>.Instance.OnWindowHideEvent -= WindowsPool_OnWindowHideEvent;
			MonoSingleton<WindowsPool>.Instance.OnWindowShowEvent -= WindowsPool_OnWindowShowEvent;
			MonoSingleton<WindowsPool>.Instance.OnWindowHideEvent += WindowsPool_OnWindowHideEvent;
			MonoSingleton<WindowsPool>.Instance.OnWindowShowEvent += WindowsPool_OnWindowShowEvent;
		}
	}

	private void WindowsPool_OnWindowShowEvent (WindowType obj)
	{
		_openWindowsType.Add(obj);
		_isReady = false;
	}
	
	private void WindowsPool_OnWindowHideEvent (WindowType obj)
	{
		// A window already open at start is not in the list, so hiding it with nothing shown since
		// removes nothing, yet the empty list still sets the flag.
		_openWindowsType.Remove(obj);
		if (_openWindowsType.Count == 0){
			_isReady = true;
		}
	}

	public override bool Update ()
	{
		return _isReady;
	}
	
	protected override void OnStop ()
	{
		if (_currentWindow == null) {
			return;
		}
		_currentWindow.Detach (HandleOpenWindow);
		_currentWindow = null;
		_isReady = false;
		MonoSingleton<WindowsPool>.Instance.OnWindowHideEvent -= WindowsPool_OnWindowHideEvent;
		MonoSingleton<WindowsPool>.Instance.OnWindowShowEvent -= WindowsPool_OnWindowShowEvent;
		_openWindowsType.Clear();
	}
	
	private void HandleOpenWindow(BaseWindowController wController)
	{
		if (wController == null)
		{
			_isReady = false;
			return;
		}
		_isReady = wController.Type == WindowType;
	}

	private bool IsWindowTypeException(WindowType windowType)
	{
		return windowType == WindowType.LoadingWindow || windowType == WindowType.DebugInfoWindow;
	}
}
