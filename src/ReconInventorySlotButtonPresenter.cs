/*
 * Shows one recon bag entry as a button with an icon, rarity markers and a stack counter, and
 * opens a card window for the entry when clicked. SetItem clears the old visuals and then draws
 * either the item view or the seed view from the container; with no container, all visuals stay
 * hidden. A click runs the base OnClicked handler and then opens the item or seed card window. It
 * reuses a pooled window controller when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReconInventorySlotButtonPresenter : UIButtonPresenter
{
	private const int kMaxStoredCount = 999;

	[SerializeField]
	private Image _itemImage;

	[SerializeField]
	private Image _counterBack;

	[SerializeField]
	private GameObject _rarityIcon;

	[SerializeField]
	private GameObject _specialIcon;

	[SerializeField]
	private Text _counterLabel;

	private GameRolesBehaviourSystem.ReconBag.ItemContainer _item;

	[SerializeField]
	private Color _baseColor = new Color(0.3f, 0.61f, 0.85f, 1f);

	[SerializeField]
	private Color _selectedColor = new Color(0.19f, 0.19f, 0.19f, 1f);

	public GameRolesBehaviourSystem.ReconBag.ItemContainer Item => _item;

	private void Awake()
	{
		// Both listeners go on the same click, so the base handler runs first and the card window
		// opens after it.
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClicked);
		_button.onClick.AddListener(OnItemClcked);
		_counterBack.enabled = false;
		_counterLabel.enabled = false;
	}

	public void SetSelected(bool isSelected)
	{
		// Tints the Image on this same object, not _itemImage.
		GetComponent<Image>().color = (isSelected ? _selectedColor : _baseColor);
	}

	public void SetItem(GameRolesBehaviourSystem.ReconBag.ItemContainer item)
	{
		if (_item != null)
		{
			_specialIcon.SetActive(value: false);
			_rarityIcon.SetActive(value: false);
			_itemImage.enabled = false;
			_counterBack.enabled = false;
			_counterLabel.enabled = false;
		}
		_item = item;
		// If a container holds both an item and a seed, the seed view runs last, and its icon and
		// rarity markers replace the item's.
		if (_item != null)
		{
			if (_item.Item != null)
			{
				SetItemUi();
			}
			if (_item.Seed != null)
			{
				SetSeedUi();
			}
			return;
		}
		_specialIcon.SetActive(value: false);
		_rarityIcon.SetActive(value: false);
		_itemImage.enabled = false;
		_counterBack.enabled = false;
		_counterLabel.enabled = false;
	}

	private void SetItemUi()
	{
		_specialIcon.SetActive(_item.Item.Rarity == GameConstants.Rarity.Special);
		_rarityIcon.SetActive(_item.Item.Rarity == GameConstants.Rarity.Rare);
		_itemImage.enabled = true;
		_itemImage.sprite = _item.Item.Icon;
	}

	private void SetSeedUi()
	{
		_specialIcon.SetActive(_item.Seed.Strain.Rarity == GameConstants.Rarity.Special);
		_rarityIcon.SetActive(_item.Seed.Strain.Rarity == GameConstants.Rarity.Rare);
		_itemImage.enabled = true;
		_itemImage.sprite = _item.Seed.Strain.GetStrainIcon();
		// The counter shows only for stacks above one: a count of 5 shows "5", and a count of 1
		// hides it.
		if (_item.Seed.Count.Value > 1)
		{
			_counterBack.enabled = true;
			_counterLabel.enabled = true;
			_counterLabel.text = $"{_item.Seed.Count.Value}";
		}
		else
		{
			_counterBack.enabled = false;
			_counterLabel.enabled = false;
		}
	}

	private void OnItemClcked()
	{
		if (_item == null)
		{
			return;
		}
		// An item wins over a seed when both are present.
		if (_item.Item != null)
		{
			ShowItemCardWindow();
		}
		else if (_item.Seed != null)
		{
			ShowSeedCardWindow();
		}
	}

	private void ShowItemCardWindow()
	{
		ItemCardWindowController itemCardWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ItemCardWindow) as ItemCardWindowController;
		// No pooled controller exists yet, so one is created and Init runs before its data is set.
		if (itemCardWindowController == null)
		{
			itemCardWindowController = new ItemCardWindowController(WindowsPriority.MiddlePriority);
			itemCardWindowController.Init();
		}
		// Priority is changed only when another window is active; otherwise the controller keeps
		// the priority it already has.
		if (MonoSingleton<WindowsPool>.Instance.GetAllActiveWindows().Count > 0)
		{
			itemCardWindowController.SetPriority(17);
		}
		itemCardWindowController.UpdateItemData(_item.Item, needShowMarketPanel: false);
		MonoSingleton<WindowsPool>.Instance.ShowWindow(itemCardWindowController);
	}

	private void ShowSeedCardWindow()
	{
		SeedCardWindowController seedCardWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.SeedCardWindow) as SeedCardWindowController;
		if (seedCardWindowController == null)
		{
			seedCardWindowController = new SeedCardWindowController(WindowsPriority.MiddlePriority);
			seedCardWindowController.Init();
		}
		if (MonoSingleton<WindowsPool>.Instance.GetAllActiveWindows().Count > 0)
		{
			seedCardWindowController.SetPriority(17);
		}
		seedCardWindowController.UpdateSeedInfoData(_item.Seed.Strain, needShowMarketPanel: false);
		MonoSingleton<WindowsPool>.Instance.ShowWindow(seedCardWindowController);
	}
}
