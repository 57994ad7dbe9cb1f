/*
 * Fills and runs the item card window for one item type: name, icon, rarity artwork, price, owned
 * count, stat rows and buy button. UpdateData first drops the previous item's subscriptions
 * through Unsubscribe. It then follows the player's count of the new type, or waits for that type
 * to be added to the inventory, to tell when the owned count rises. Hide plays a payment sound if
 * it rose while the card was open. Show and Hide attach and detach the button handlers, and the
 * info button opens a second window by posting a notification built from the visible stat labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GameConstants;
using Extensions;
using InventorySystem;
using InventorySystem.Models;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class ItemCardWindowPresenter : UIDataViewPresenter, IHasIdentifier, IInteractable
{
    private const string kItemCardWindowPresenterKey = "ItemCardWindowPresenter";

    [SerializeField]
    private AssignmentPanelPresenter _assignmentPanelPresenter;
    [SerializeField]
    private UILabelPresenter _itemName;
    [SerializeField]
    private Image _itemImageOutfit;
    [SerializeField]
    private Image _itemImage;

    [Header("Stats")]
    [SerializeField]
    private Text[] _statLabels;
    [SerializeField]
    private Color[] _characterStatLabelColor;
    [SerializeField]
    private Image[] _characterStatImages;
    [SerializeField]
    private Image[] _buildingStatImages;
    [SerializeField]
	private Sprite _growSpeedItemImage;
	[SerializeField]
	private Color _growSpeedItemColor;
    [SerializeField]
	private Sprite _saleBonusItemImage;
	[SerializeField]
	private Color _saleBonusItemColor;
    [SerializeField]
	private Sprite _durationItemImage;
	[SerializeField]
	private Color _durationItemColor;

    [Header("In Stock")]
    [SerializeField]
    private UILabelPresenter _countInStock;
    [SerializeField]
    private GameObject _countInStockParent;

    [Header("Price Panel")]
    [SerializeField]
    private UIButtonPresenter _buyButton;
    [SerializeField]
    private UILabelPresenter _price;

    [Header("Rarity Sprites")]
    [SerializeField]
    private Image _backRaritySprite;
    [SerializeField]
    private Image _lineRaritySprite;
    [SerializeField]
    private Image _frameRaritySprite;
    [SerializeField]
    private ItemCardWindowHelper _windowHelper;

    [Header("Market Data")]
    [SerializeField]
    private GameObject _buttonPanel;
    [SerializeField]
    private GameObject _inStockPanel;

    [Header("Info Window Data")]
    [SerializeField]
    private UIButtonPresenter _showInfoButton;
    [SerializeField]
    private RectTransform _infoWindowRectTransform;

    private BuyableItem _item;
    private Item _userItem;
    private ItemType _itemType;
    private Action<string> OnItemCardBuySuccessAction;
    private bool _wasPurchase;
    private int _countInStockCurrent;

    /// <summary>
    /// Starts as true in the constructor; while false, HideCardWindow does nothing.
    /// </summary>
    private readonly Property<bool, IInteractable> _isInteractive;

    public ItemCardWindowPresenter()
    {
        _isInteractive = new Property<bool, IInteractable>(this);
        _isInteractive.Set(true);
    }

    public Property<bool, IInteractable> IsInteractive
    {
        get { return _isInteractive; }
    }

    public string Id
    {
        get { return kItemCardWindowPresenterKey; }
    }

    public override void Init()
    {
        Game.Interaction.Register(this);
    }

    public override void Show() {
        base.Show();

        // Removing before adding keeps a single handler even when Show runs again without a Hide
        // in between.
        _buyButton.Command().Clicked -= HandleOnBuyButtonClick;
        _buyButton.Command().Clicked += HandleOnBuyButtonClick;

        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
        _showInfoButton.Command().Clicked += HandleShowInfoButtonClick;
    }

    public override void Hide()
    {
        // _wasPurchase is set only when the owned count rose after the last UpdateData, so the
        // sound plays only when the item was gained while the card was open.
        if (gameObject.activeSelf && _wasPurchase)
        {
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Payment");
        }

        _buyButton.Command().Clicked -= HandleOnBuyButtonClick;
        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
        Unsubscribe();
        base.Hide();
    }

    public void HideCardWindow()
    {
        if (!_isInteractive.Value)
        {
            return;
        }
        // Closes an open more-info window together with the card.
        if (IsMoreInfoWindowActive())
        {
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType.MoreInfoWindow);
        }
        MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType.ItemCardWindow);
    }

    public void UpdateData(ItemType item, bool needShowMarketPanel = true)
    {
        // Clearing first means a second UpdateData for another type leaves no handler on the old
        // item.
        Unsubscribe();

        if (needShowMarketPanel) {
            ShowMarketPanel();
        } else {
            HideMarketPanel();
        }

        _wasPurchase = false;

        _itemType = item;

        var inventory = Game.Controller.User.Inventory;

        _userItem = inventory.GetItem(item);

        _backRaritySprite.sprite = _windowHelper.GetBackSpriteByRare(item.Rarity);
        _lineRaritySprite.sprite = _windowHelper.GetLineSpriteByRare(item.Rarity);
        _frameRaritySprite.sprite = _windowHelper.GetFrameSpriteByRare(item.Rarity);

        // When the player owns none of this type, the card listens for inventory additions.
        // Otherwise it records the current count as the baseline for purchase detection and
        // follows its changes.
        if (_userItem == null)
        {
            inventory.OwnItems.CollectionChanged += OnItemsCollectionChanged;
        }
        else
        {
            _countInStockCurrent = _userItem.Count.Value;
            _userItem.Count.Changed += UpdateItemsInStockLabel;
        }

        _itemName.SetText(item.Name);

        var assignment = item.Assignment;
        if (assignment.TargetType == Items.Assignment.Human && assignment.CanAssignToHumanClothes)
        {
            _itemImageOutfit.sprite = item.OutfitItemSprite;
            _itemImage.enabled = false;
            _itemImageOutfit.enabled = true;
        }
        else
        {
            _itemImage.sprite = item.Icon;
            _itemImage.enabled = true;
            _itemImageOutfit.enabled = false;
        }

        _price.SetText(Formating.MoneyToString(item.Price));

        // Also sets the baseline; with no owned item it becomes 0, so a later addition counts as a
        // purchase.
        UpdateItemsInStockLabel();

        // Hides every stat row. This loop indexes the building image and label arrays by the
        // character image count, so those arrays must be at least that long.
        for (int i = 0; i < _characterStatImages.Length; i++)
        {
            _characterStatImages[i].enabled = false;
			_buildingStatImages[i].enabled = false;
            _statLabels[i].enabled = false;
        }

        switch (assignment.TargetType)
        {
            case Items.Assignment.Building:

                _assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Building);

                var buffIndex = 0;
                // Each buff takes the next row in order, and its fractional value is shown as a
                // percentage, so 0.25 becomes "+25%". Only grow-speed and sale-bonus buffs set a
                // color and sprite; other buffs keep whatever the row had.
                foreach (var buff in item.Buffs)
                {
                    _buildingStatImages[buffIndex].enabled = true;
                    _statLabels[buffIndex].enabled = true;
                    _statLabels[buffIndex].text = "+" + (buff.Value * 100f).ToString() + "%";
                    switch (buff.Key)
                    {
                        case BuffTypes.Item_GrowSpeedBuff:
                            _statLabels[buffIndex].color = _growSpeedItemColor;
                            _buildingStatImages[buffIndex].sprite = _growSpeedItemImage;
                            break;
                        case BuffTypes.Item_SaleBonus:
                            _statLabels[buffIndex].color = _saleBonusItemColor;
							_buildingStatImages[buffIndex].sprite = _saleBonusItemImage;
                            break;
                    }

                    buffIndex++;
                }
                // The duration takes the row right after the buffs, and only if one is left; with
                // two buffs and three rows it goes into the third.
                if(item.TimeToLive > 0 && item.Buffs.Count < _buildingStatImages.Length)
                {
                    float duration = item.TimeToLive;
                    int index = item.Buffs.Count;
                    _buildingStatImages[index].enabled = true;
                    _statLabels[index].enabled = true;
                    _statLabels[index].text = Formating.TimeToString(duration);
                    _statLabels[index].color = _durationItemColor;
                    _buildingStatImages[index].sprite = _durationItemImage;
                }

                break;
            case Items.Assignment.Human:

                // An item usable in the hand gets the items panel even if it can also be worn.
                if (assignment.CanAssignToHumanHand)
                {
                    _assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Items);
                }
                else if (assignment.CanAssignToHumanClothes)
                {
                    _assignmentPanelPresenter.SetAssignmentType(AssignmentPanelPresenter.eAssignmentType.Outfits);
                }

                // Every character row starts visible and showing "0", so stats without a buff read
                // as zero.
                for (int i = 0; i < _statLabels.Length; i++)
                {
                    _characterStatImages[i].enabled = true;
                    _statLabels[i].enabled = true;
                    _statLabels[i].color = _characterStatLabelColor[i];
                    _statLabels[i].text = "0";
                }

                // Rows 0 to 3 are fixed to strength, intelligence, speed and charisma whatever
                // order the buffs come in.
                foreach (var buff in item.Buffs)
                {
                    switch (buff.Key)
                    {
                        case BuffTypes.Item_AddStrength:
                            _statLabels[0].text = "+" + buff.Value;
                            break;
                        case BuffTypes.Item_AddIntelligence:
                            _statLabels[1].text = "+" + buff.Value;
                            break;
                        case BuffTypes.Item_AddSpeed:
                            _statLabels[2].text = "+" + buff.Value;
                            break;
                        case BuffTypes.Item_AddCharisma:
                            _statLabels[3].text = "+" + buff.Value;
                            break;
                    }
                }
                // The fifth row shows the lifetime when there is one; otherwise the last row is
                // hidden.
                if(item.TimeToLive > 0)
                {
                    _statLabels[4].text = Formating.TimeToString(item.TimeToLive);
                    _characterStatImages[4].sprite = _durationItemImage;
                }
                else
                {
                    _characterStatImages[_characterStatImages.Length - 1].enabled = false;
                    _statLabels[_statLabels.Length - 1].enabled = false;
                }
                break;
        }

        // Each row's container follows its label's state, so a hidden row's whole container
        // disappears, not only its label and image.
        for (int i = 0; i < _characterStatImages.Length; i++)
        {
            _characterStatImages[i].transform.parent.gameObject.SetActive(_statLabels[i].enabled);
        }

        // DefaultIfEmpty yields a single null for an empty list, which the predicate skips, so the
        // result is null when nothing in the market matches. The buy button and stock panel appear
        // only when a buyable entry exists.
        _item = inventory.BuyableItems.DefaultIfEmpty(null).FirstOrDefault(i => i != null && i.Type == item);
        _buyButton.transform.gameObject.SetActive(_item != null);
        _countInStockParent.SetActive(_item != null);
    }

    /// <summary>
    /// Detaches from the tracked owned item and from inventory additions, then forgets both items.
    /// Removing a collection handler that was never added leaves the event unchanged, so this works
    /// in either state.
    /// </summary>
    private void Unsubscribe()
    {
        if (_userItem != null)
        {
            _userItem.Count.Changed -= UpdateItemsInStockLabel;
            _userItem = null;
        }

        _item = null;

        var inventory = Game.Controller.User.Inventory;

        inventory.OwnItems.CollectionChanged -= OnItemsCollectionChanged;
    }

    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Reacts only to additions while no owned item is tracked. The first added item of this
        // type is adopted, and the label update then flags a purchase because its count rises
        // above the baseline of 0.
        if (_userItem != null || e.Action != NotifyCollectionChangedAction.Add)
        {
            return;
        }

        for (int i = 0, l = e.NewItems.Count; i < l; i++)
        {
            var candidate = e.NewItems[i] as Item;
            if (candidate == null || candidate.Type != _itemType)
            {
                continue;
            }

            _userItem = candidate;
            _userItem.Count.Changed += UpdateItemsInStockLabel;
            UpdateItemsInStockLabel();
            break;
        }
    }

    private void UpdateItemsInStockLabel()
    {
        var countInStock = _userItem == null ? 0 : _userItem.Count.Value;

        _countInStock.SetText(countInStock.ToString());

        // A rise over the last seen count marks a purchase: 0 to 1 or 2 to 3 sets the flag, but 3
        // to 2 does not. The flag stays set until the next UpdateData.
        if (countInStock > 0 && countInStock > _countInStockCurrent) {
            _wasPurchase = true;
        }

        _countInStockCurrent = countInStock;
    }

    private void HandleOnBuyButtonClick(ViewPresenter button)
    {
        // Buys only when CanBuy holds, then passes the type id to the single callback set through
        // AddItemCardBuyButtonListener.
        if (_item.CanBuy.Value)
        {
            _item.Buy();

            if (OnItemCardBuySuccessAction != null)
            {
                OnItemCardBuySuccessAction(_item.Type.Id);
            }
        }
    }
    private bool IsMoreInfoWindowActive()
    {
        var controller = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.MoreInfoWindow);
        return controller != null && controller.IsActive();
    }

    private void HandleShowInfoButtonClick(ViewPresenter button)
    {

        // The info button toggles, so a second click closes the open more-info window.
        if (IsMoreInfoWindowActive())
        {
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType.MoreInfoWindow);
        }
        else
        {
            // Collects the text of each visible stat label in row order.
            var valuesList = new List<string>();
            foreach (Text statLabel in _statLabels)
            {
                if (statLabel.enabled)
                {
                    valuesList.Add(statLabel.text);
                }
            }

            MoreInfoWindowGroup.eType type;
            // Building values are reordered into grow speed, sale bonus and duration. The last
            // value is copied to a new end slot; with a sale bonus the first value moves to the
            // second slot and the first is blanked, otherwise the second is blanked. With sale
            // bonus "+10%" and duration D, ["+10%", D] becomes ["", "+10%", D]; with grow speed
            // "+20%" it becomes ["+20%", "", D].
            if (_itemType.Assignment.TargetType == Items.Assignment.Building)
            {
                type = MoreInfoWindowGroup.eType.Equipment;
                valuesList.Add(valuesList[valuesList.Count - 1]);
                if (_itemType.Buffs.Types.Contains(BuffTypes.Item_SaleBonus))
                {
                    valuesList[1] = valuesList[0];
                    valuesList[0] = string.Empty;
                }
                else
                {
                    valuesList[1] = string.Empty;
                }
            }
            else
            {
                type = MoreInfoWindowGroup.eType.Character;
            }

            // The more-info window is opened through the notification center, while WindowsPool is
            // used here only to close it.
            Hashtable info = new Hashtable();
            info.Add("rect", _infoWindowRectTransform);
            info.Add("type", type);
            info.Add("values", valuesList);
            var notification = new Notification(this, info);
            NotificationCenter.Instance.PostNotification("MoreInfoOpenNotification", notification);
        }
    }

    private void Start()
    {
        AddInteractiveUIComponent();
    }

    private void AddInteractiveUIComponent()
    {
        // Skips when no buyable entry is set or the button already carries the component, so the
        // button gets at most one, with an id built from the item type id.
        if (_item == null)
        {
            return;
        }

        if (_buyButton.gameObject.GetComponent<InteractionUiComponent>() != null)
        {
            return;
        }

        var interactionBuyButton = _buyButton.gameObject.AddComponent<InteractionUiComponent>();
        interactionBuyButton.Id = "item_card_buy_button_" + _item.Type.Id;
        Image[] items =
        {
        _buyButton.GetButton().image
        };
        interactionBuyButton.SetInteractionItems(items);
        interactionBuyButton.IsRegister = true;
    }

    public void AddItemCardBuyButtonListener(Action<string> OnItemCardBuySuccess)
    {
        // Only one callback is kept; a new call replaces the previous one.
        OnItemCardBuySuccessAction = OnItemCardBuySuccess;
    }

    public void RemoveItemCardBuyButtonListener()
    {
        OnItemCardBuySuccessAction = null;
    }

    /// <summary>
    /// The stock and buy button panels are shown or hidden together, chosen by UpdateData's
    /// needShowMarketPanel flag.
    /// </summary>
    private void ShowMarketPanel() {
        _inStockPanel.SetActive(true);
        _buttonPanel.SetActive(true);
    }

    private void HideMarketPanel() {
        _inStockPanel.SetActive(false);
        _buttonPanel.SetActive(false);
    }
}
