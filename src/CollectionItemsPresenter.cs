/*
 * Lists the non-common items of the configured categories in a scroll view, with an "open/total"
 * counter and a "new" badge shown while any item is new. Init loads the item list and the
 * observable open and new counts and subscribes to them, so it must run before OnUpdateState,
 * which reads _itemCollections. OnUpdateState sizes the scroll view (its callbacks keep
 * _itemElementsList in step) and initialises each element with its item type. The new count drives
 * _isShowNewBadge, whose change handler shows or hides the badge image.
 */
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItemsPresenter : UIDataViewPresenter
{
    [SerializeField] private UILabelPresenter _counters;
    [SerializeField] private ItemCategories _categories;
    [SerializeField] private CustomUiScrollView _scrollItemCreator;
    [SerializeField] private ItemCollectionElementSpriteHelper _collectionHelper;
    [SerializeField] private GameObject _itemElementPrefab;
    [SerializeField] private Image _newBadgeImage;

    private IReadonlyList<ItemType> _itemCollections;
    private List<ItemCollectionElementPresenter> _itemElementsList;
    /// <summary>
    /// Observable counts from the inventory data; their change handlers keep the badge and counter
    /// live.
    /// </summary>
    private IReadOnlyProperty<int> _newItemCount;
    private IReadOnlyProperty<int> _openItemCount;

    private readonly Property<bool> _isShowNewBadge = new Property<bool>(false);
    public IReadOnlyProperty<bool> IsBadgeShow
    {
        get { return _isShowNewBadge; }
    }

    public override void Init()
    {
        base.Init();

        _itemCollections = Game.Controller.StaticData.Inventory.GetNonCommonItems(_categories);
        
        _openItemCount = Game.Controller.StaticData.Inventory.GetOpenItemsCount(_categories);
        _newItemCount = Game.Controller.StaticData.Inventory.GetNewItemsCount(_categories);
        SubscribeEvents();
        // Applies the current count once, since the subscription only reports later changes.
        NewItemCount_ValueChanged(_newItemCount.Value);
    }

    public void DeInit()
    {
        UnsubscribeEvents();
    }

    protected override void OnUpdateState()
    {
        // The badge is hidden before rebuilding and set again from the current new-item count at
        // the end.
        HideNewBadge();

        UpdateScrollItems(_itemCollections.Count);

        // Bounded by both lists in case fewer elements were created than items.
        for (int i = 0; i < _itemElementsList.Count && i < _itemCollections.Count; i++)
        {
            _itemElementsList[i].Init(_itemCollections[i], _collectionHelper);
        }
        NewItemCount_ValueChanged(_newItemCount.Value);
    }
    /// <summary>
    /// Обновить количество видимых ячеек на текущей вкладке.
    /// </summary>
    public void UpdateScrollItems(int itemsCount)
    {
        if (_itemElementsList == null)
        {
            _itemElementsList = new List<ItemCollectionElementPresenter>();
        }
        if (_scrollItemCreator == null)
        {
            // Falls back to a scroll view among the children, inactive ones included.
            _scrollItemCreator = gameObject.GetComponentInChildren<CustomUiScrollView>(true);
        }
        // The element prefab is assigned only when there is at least one item.
        if (_itemCollections.Count > 0)
        {
            _scrollItemCreator.SetPrefab(_itemElementPrefab);
        }

        _scrollItemCreator.SetElementCount(itemsCount);
        _scrollItemCreator.CreateAllElements(true, OnAddScrollItem, OnRemoveScrollItem);

        // For example 4 open items out of 12 shows "4/12".
        _counters.SetText($"{_openItemCount.Value.ToString()}/{_itemCollections.Count.ToString()}", false);
    }

    /// <summary>
    /// Scroll-view callbacks keeping _itemElementsList matched to spawned objects; objects without
    /// an ItemCollectionElementPresenter are ignored.
    /// </summary>
    public void OnAddScrollItem(GameObject addedObject)
    {
        ItemCollectionElementPresenter itemCollectionElementPresenter = addedObject.GetComponent<ItemCollectionElementPresenter>();
        if (itemCollectionElementPresenter != null)
        {
            _itemElementsList.Add(itemCollectionElementPresenter);
        }
    }

    public void OnRemoveScrollItem(GameObject removedObject)
    {
        ItemCollectionElementPresenter itemCollectionElementPresenter = removedObject.GetComponent<ItemCollectionElementPresenter>();

        if (itemCollectionElementPresenter != null)
        {
            _itemElementsList.Remove(itemCollectionElementPresenter);
        }
    }
    private void ShowNewBadge_ValueChanged(bool state)
    {
        if (state)
            ShowNewBadge();
        else
            HideNewBadge();
    }
    private void ShowNewBadge()
    {
        _newBadgeImage.gameObject.SetActive(true);
    }
    private void HideNewBadge()
    {
        _newBadgeImage.gameObject.SetActive(false);
    }

    private void NewItemCount_ValueChanged(int value)
    {
        _isShowNewBadge.Set(value > 0);
    }

    private void OpenItemCount_ValueChanged(int value)
    {
        _counters.SetText($"{_openItemCount.Value.ToString()}/{_itemCollections.Count.ToString()}", false);
    }

    private void SubscribeEvents()
    {
        _isShowNewBadge.ValueChanged += ShowNewBadge_ValueChanged;
        _newItemCount.ValueChanged += NewItemCount_ValueChanged;
        _openItemCount.ValueChanged += OpenItemCount_ValueChanged;
    }

    private void UnsubscribeEvents()
    {
        _isShowNewBadge.ValueChanged -= ShowNewBadge_ValueChanged;
        _newItemCount.ValueChanged -= NewItemCount_ValueChanged;
        _openItemCount.ValueChanged -= OpenItemCount_ValueChanged;
    }

    /// <summary>
    /// Pressing O adds to the inventory the first item that is neither new nor open.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            OpenRandomCard();
        }
    }

    private void OpenRandomCard()
    {
        var item = _itemCollections.Find(itemC => !(itemC.IsNew.Value || itemC.IsOpen.Value));
        if (item != null)
        {
            Game.Controller.User.Inventory.Add(item);
        }
    }
}
