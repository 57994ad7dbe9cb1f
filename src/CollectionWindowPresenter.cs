/*
 * Top-level collection window that switches among the shop, dead drop and collection tabs and
 * forwards tab requests to the child presenters. Init sets up the panel and the three tab
 * presenters and wires the three toggles to the panel's CurrentTab. It also reacts to panel tab
 * changes, marks the window interactive and registers it with Game.Interaction. Show turns off
 * camera zoom and sets the banner block flag, and Hide closes the dead drop canvas and undoes
 * both. The window also offers lookups into the shop tab and a press-and-hold check that posts a
 * celebrities notification.
 */
using System.Collections.Generic;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class CollectionWindowPresenter : UIDataViewPresenter, IHasIdentifier, IInteractable
{
	private const string kCollectionWindowPresenterKey = "CollectionWindowPresenter";

	[SerializeField]
	private Toggle _shopTabToggle;

	[SerializeField]
	private Toggle _deadDropTabToggle;

	[SerializeField]
	private Toggle _collectionTabToggle;

	[SerializeField]
	private CollectionTabPanelPresenter _collectionPanel;

	[SerializeField]
	private CollectionShopTabPresenter _shopTab;

	[SerializeField]
	private CollectionDeadDropTabPresenter _deadDropTab;

	[SerializeField]
	private CollectionCollectionTabPresenter _collectionTab;

	[SerializeField]
	private DeadDropCanvasController _deadDropCanvas;

	/// <summary>
	/// Created in the constructor with this window as owner and a value of true.
	/// HideCollectionWindow acts only while it is true.
	/// </summary>
	private readonly Property<bool, IInteractable> _isInteractive;

	private uint _cheatActivationHandler;

	private uint _progressCheatActivationHandler;

	/// <summary>
	/// Number of distinct buttons that must be held at once on mobile before the celebrities
	/// notification is scheduled.
	/// </summary>
	[SerializeField]
	private int _cheatButtonsCount = 2;

	/// <summary>
	/// Ids of the buttons currently held. A button is never added twice.
	/// </summary>
	private List<int> _cheatButtonsPressed = new List<int>();

	public string Id => "CollectionWindowPresenter";

	public Property<GameConstants.UI.CollectionWindow.TabType> CurrentTab => _collectionPanel.CurrentTab;

	public Property<GameConstants.UI.CollectionWindow.CollectionTabType> CurrentCollectionTab => _collectionTab.CurrentTab;

	public Property<GameConstants.UI.CollectionWindow.ShopTabType> CurrentShopTab => _shopTab.CurrentTab;

	public Property<bool, IInteractable> IsInteractive => _isInteractive;

	public CollectionWindowPresenter()
	{
		_isInteractive = new Property<bool, IInteractable>(this, value: true);
	}

	public override void Init()
	{
		// Child presenters are initialized before the code below subscribes to their properties.
		base.Init();
		_collectionPanel.Init();
		_shopTab.Init();
		_deadDropTab.Init();
		_collectionTab.Init();
		_shopTabToggle.onValueChanged.AddListener(ShopToggle_ValueChanged);
		_deadDropTabToggle.onValueChanged.AddListener(DeadDropToggle_ValueChanged);
		_collectionTabToggle.onValueChanged.AddListener(CollectionToggle_ValueChanged);
		_collectionPanel.CurrentTab.ValueChanged += OnCurrentTab_ValueChanged;
		// Resets interactivity to true on every Init.
		_isInteractive.Set(value: true, broadcast: false);
		Game.Interaction.Register(this);
	}

	public override void Show()
	{
		base.Show();
		Game.Controller.Camera.TrySetEnableZoom(isEnable: false);
		MonoSingleton<ViewController>.Instance.IsBannersBlocked.Set(value: true, broadcast: false);
	}

	public override void Hide()
	{
		// Closes the canvas first, then restores zoom and banners, and calls base Hide last. This
		// reverses the order used in Show.
		_deadDropCanvas.Close();
		Game.Controller.Camera.TrySetEnableZoom(isEnable: true);
		MonoSingleton<ViewController>.Instance.IsBannersBlocked.Set(value: false, broadcast: false);
		base.Hide();
	}

	public void OpenShopTab(GameConstants.UI.CollectionWindow.ShopTabType type)
	{
		// Sets the window tab first and the shop subtab second, both with broadcast true.
		CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.Shop, broadcast: true);
		_shopTab.CurrentTab.Set(type, broadcast: true);
	}

	public void OpenDeadDropTab()
	{
		CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.DeadDrop, broadcast: true);
	}

	public void OpenCollectionTab(GameConstants.UI.CollectionWindow.CollectionTabType type)
	{
		CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.Collection, broadcast: true);
		_collectionTab.CurrentTab.Set(type, broadcast: true);
	}

	public void HideCollectionWindow()
	{
		// While the window is not interactive, the call is ignored and the window stays open.
		if (_isInteractive.Value)
		{
			MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType.CollectionWindow);
		}
	}

	private void ShopToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.Shop, broadcast: false);
		}
	}

	private void DeadDropToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.DeadDrop, broadcast: false);
		}
	}

	private void CollectionToggle_ValueChanged(bool value)
	{
		if (value)
		{
			CurrentTab.Set(GameConstants.UI.CollectionWindow.TabType.Collection, broadcast: false);
		}
	}

	private void OnCurrentTab_ValueChanged(GameConstants.UI.CollectionWindow.TabType type)
	{
		// Shop and Collection refresh their tab's state. DeadDrop needs no refresh here because
		// its rows follow the cases collection.
		switch (type)
		{
		case GameConstants.UI.CollectionWindow.TabType.Shop:
			_shopTab.UpdateState();
			break;
		case GameConstants.UI.CollectionWindow.TabType.DeadDrop:
			break;
		case GameConstants.UI.CollectionWindow.TabType.Collection:
			_collectionTab.UpdateState();
			break;
		}
	}

	public ItemsShopWindowPresenter GetItemsShopWindowsPresentersByType(ItemsShopWindowPresenter.eItemType type)
	{
		// Returns the first shop presenter of the requested type, or null when none matches.
		foreach (ItemsShopWindowPresenter itemPresenter in _shopTab.ItemPresenters)
		{
			if (itemPresenter.ItemsType == type)
			{
				return itemPresenter;
			}
		}
		return null;
	}

	public SeedShopWindowPresenter GetSeedShopWindowsPresenters()
	{
		return _shopTab.SeedsPresenter;
	}

	private void ActivateCelebritiesCheat()
	{
		NotificationCenter.Instance.PostNotification("CelebritiesCheatActivatedNotification");
	}

	private void ActivateProgressCheat()
	{
	}

	public void StartCheckCelebritiesCheat(int button)
	{
		// On iPhone and Android the notification needs several buttons held at once. On other
		// platforms the first press posts it immediately.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			if (!_cheatButtonsPressed.Contains(button))
			{
				_cheatButtonsPressed.Add(button);
			}
			// Example: with _cheatButtonsCount at 2, pressing button 0 and then button 1 brings
			// the count to 2 and schedules the notification with a 10f delay. Each further press
			// while the count stays at or above the limit schedules it again and overwrites the
			// stored handle.
			if (_cheatButtonsPressed.Count >= _cheatButtonsCount)
			{
				_cheatActivationHandler = MonoSingleton<Director>.Instance.Scheduler.Schedule(ActivateCelebritiesCheat, 10f);
			}
		}
		else
		{
			ActivateCelebritiesCheat();
		}
	}

	public void StartCheckProgressCheat(int button)
	{
		ActivateProgressCheat();
	}

	public void StopCheckCelebritiesCheat(int button)
	{
		if (_cheatButtonsPressed.Contains(button))
		{
			_cheatButtonsPressed.Remove(button);
		}
		// Releasing any one button cancels the pending schedule, even while other buttons are
		// still held.
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_cheatActivationHandler);
	}

	public void StopCheckProgressCheat(int button)
	{
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_progressCheatActivationHandler);
	}
}
