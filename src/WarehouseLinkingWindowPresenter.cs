/*
 * Lists the buildings a source can be linked to: warehouses for a grow house, or shops for a
 * warehouse conveyor. Init gathers the matching bought buildings and resizes the pooled slot
 * presenters in rows of three through the custom scroll. It then binds each slot to a LinkUiData
 * and turns the remaining slots into placeholders. Clicking a slot selects it, shows its building
 * in the header and attaches the link panel when the slot is inside the visible area; scrolling
 * the first slot hides the panel again. The info and counter panels are hidden while the open
 * panel sits over the bottom or bottom-right of the content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WarehouseLinkingWindowPresenter : ViewPresenter
{
    /// <summary>
    /// Minimum slot count given to the scroll, so a short or empty list still fills two rows of
    /// three.
    /// </summary>
    private const int MinElementInWindow = 6;

	private const int _minPresenterCount = 6;
    private const int _itemsInRow = 3;

    /// <summary>
    /// Margin passed to CheckIsItemInContentRect when deciding whether the panel may attach to a
    /// slot.
    /// </summary>
    private const float kSlotBoarder = 0.4f;

	[Header("Window Data")]
    [SerializeField]
    private UILabelPresenter _headerLabelValue;

    [SerializeField]
    private UILabelPresenter _subHeaderLabelValue;

	[SerializeField]
	private UILabelPresenter _counterLabel;

    [SerializeField] 
    private GameObject _counterPanel;
    
	[Header("Helper")]
    [SerializeField]
    private LinkingWindowHelper _helper;

	[SerializeField]
	private CustomUiScrollView _customScroll;

    [Header("Link/Unlink panel")]
    [SerializeField]
    private LinkingUsePanelPresenter _linkingPanel;

	[SerializeField]
	private GameObject _infoPanel;

	[SerializeField]
	private int _slotBeforeCloseShop;

	[Header("Contain Data")]
    [SerializeField]
    private List<WarehouseLinkingItemPresenter> _linkingItems = new List<WarehouseLinkingItemPresenter>();

	private LinkingBuildingType _linkingWindowType;
	
	private IGrowHouseBehaviour _buildingFrom;
	private IWarehouseConveyor _conveyorFrom;

	/// <summary>
	/// Together with _maxDelta, bounds the per-frame movement of the first slot that counts as
	/// scrolling; smaller jitter and larger jumps leave the panel open.
	/// </summary>
	[SerializeField]
	private float _minDelta = 0.025f;

	[SerializeField]
	private float _maxDelta = 50f;

    private WarehouseLinkingItemPresenter _currentElementItem;
	
	public IEnumerable<WarehouseLinkingItemPresenter> LinkingItems { get { return _linkingItems; } }

	/// <summary>
	/// Resets the header, rebuilds the slots and re-hooks the panel. _buildingFrom or _conveyorFrom
	/// must already be set by the matching overload, because the slots' LinkUiData are built from
	/// them.
	/// </summary>
	public void Init(LinkingBuildingType linkingWindowType) 
	{
		_linkingWindowType = linkingWindowType;

		if (_helper == null) 
		{
			throw new NullReferenceException();
		}

		SetupEmptyWindowData();
		
		var buildingList = GatherBuildingData();

		if (buildingList.Count == 0) 
		{
			InitEmptyData();
		}
		else 
		{
			InitWindow(buildingList);
		}

		_linkingPanel.Init(_helper);
		// Removing the handler before adding it keeps a single handler across repeated Init calls.
		_linkingPanel.OnLinkingButtonEvent -= LinkingPanel_OnLinkingButtonEvent;	
		_linkingPanel.OnLinkingButtonEvent += LinkingPanel_OnLinkingButtonEvent;
		// The panel starts hidden; only a slot click attaches it.
		_linkingPanel.Hide();
	}

	public void Init(
		LinkingBuildingType linkingWindow,
		IBuildingController building) 
	{
		// If the behaviour is not a grow house, _buildingFrom keeps its previous value.
		var building2 = building.Behaviour as IGrowHouseBehaviour;
		if (building2 != null) 
		{
			_buildingFrom = building2;
		}
		
		Init(linkingWindow);
	}

	public void Init(
		LinkingBuildingType linkingwindow,
		IWarehouseConveyor conveyor) 
	{
		_conveyorFrom = conveyor;
		Init(linkingwindow);
	}

    /// <summary>
    /// Returns 0 both when nothing is selected and when the selected item is no longer in the list,
    /// so 0 also stands for the first slot.
    /// </summary>
    public int GetSlotSelectedPlant()
    {
    	if (_currentElementItem == null)
        {
            return 0;
        }

        for (int i = 0; i < _linkingItems.Count; i++)
        {
            if (_linkingItems[i] == _currentElementItem)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Runs when the panel's button is used for obj. The first other slot whose data is linked gets
    /// Link, which toggles it off. At most one other link is undone per press, and slots without
    /// data are skipped.
    /// </summary>
    private void LinkingPanel_OnLinkingButtonEvent(WarehouseLinkingItemPresenter obj)
    {
    	foreach (var t in _linkingItems)
        {
            if (t == null || t.LinkUiData == null || t == obj)
            {
            	continue;
            }

            if (!t.LinkUiData.IsLinked.Value)
            {
            	continue;
            }

            t.LinkUiData.Link();
            break;
        }
    }

	private void SetupWindowData(IBuildingController building) 
	{
        _headerLabelValue.SetText(building.DisplayName);
        _subHeaderLabelValue.SetText(building.Corporation);
    }

    private void SetupEmptyWindowData() 
    {
        _headerLabelValue.SetText(LinkingWindowHelper.EmptyBuildingHeaderText);
        _subHeaderLabelValue.SetText(_helper.GetSubHeaderByLinkingType(_linkingWindowType));
    }

	private List<IBuildingController> GatherBuildingData() 
	{
		var all = Game.Controller.City.Buildings;

		var buildingList = new List<IBuildingController>();

		// Any window type other than Warehouses looks for sell buildings.
		var typ = _linkingWindowType == LinkingBuildingType.Warehouses ? GameConstants.BuildingConstants.BuildingType.Warehouse : GameConstants.BuildingConstants.BuildingType.Sell;

		foreach (var building in all) 
		{
			if (!building.IsBought.Value) 
			{
				continue;
			}

			if (building.Type.Type != typ) 
			{
				continue;
			}

            if (_linkingWindowType == LinkingBuildingType.Sellhouses) 
            {
                var sell = building.Behaviour as ISellHouseBehaviour;

                if (sell != null) 
                {
					// Skips a shop that is linked to some conveyor unless it is the shop this
					// window's conveyor already links to. The list therefore offers free shops
					// plus the current one.
					var isBusyLikClosed = (Game.Controller.City.DeliveryController.ConveyorToSellhouse.IsLinked(sell) && !sell.Equals(Game.Controller.City.DeliveryController.ConveyorToSellhouse.GetLink(_conveyorFrom)));
                    
					if (isBusyLikClosed)
                    {
                    	continue;
                    }
                }
            }

			buildingList.Add(building);
		}

		return buildingList;
	}

	private void InitWindow(List<IBuildingController> buildingList) 
	{
		// For example, 4 buildings still give 6 scroll elements, while 8 buildings give 8.
		if (buildingList.Count < MinElementInWindow) 
		{
			_customScroll.SetElementCount(MinElementInWindow);
		}
		else 
		{
			_customScroll.SetElementCount(buildingList.Count);	
		}

		CheckItemsCount(buildingList.Count);

		// Slots past the building count become placeholders. A slot whose building lacks the
		// expected behaviour interface is not initialised and keeps whatever it showed before.
		for (var i = 0; i < _linkingItems.Count; i++) 
		{
			if (i < buildingList.Count) 
			{
				if (_linkingWindowType == LinkingBuildingType.Warehouses) 
				{
					var building = buildingList[i].Behaviour as IWarehouseBehaviour;
					if (building != null)
					{
						var linkData = LinkUiData.Create(_buildingFrom, building, _linkingWindowType, building.Building.Type.Icon);
						// Syncs the link state before the slot reads IsLinked to set its label.
						linkData.UpdateData();
						_linkingItems[i].Init(linkData, _helper, i, _linkingWindowType);
					}
				} 
				else 
				{
					var building = buildingList[i].Behaviour as ISellHouseBehaviour;
					if (building != null)
					{
						var linkData = LinkUiData.Create(_conveyorFrom, building, _linkingWindowType, building.Building.Type.Icon);
						linkData.UpdateData();
						_linkingItems[i].Init(linkData, _helper, i, _linkingWindowType);
					}
				}
			} 
			else 
			{
				_linkingItems[i].InitEmpty(_helper, i);
			}
		}

		SetupCounterData(buildingList.Count);

        // The first slot's movement stands in for the whole list scrolling; see
        // HandleOnElementTransformChanged.
        if (_linkingItems.Count > 0)
        {
            _linkingItems[0].OnTransformChangedEvent += HandleOnElementTransformChanged;
        }
		// Passing null clears the selection on every slot.
		DeselectOtherSelected(null);
	}
	
	private void InitEmptyData() 
	{
        _customScroll.SetElementCount(MinElementInWindow);

		CheckItemsCount(0);

		for (var i = 0; i < _linkingItems.Count; i++) 
		{
			_linkingItems[i].InitEmpty(_helper, i);
		}

		SetupCounterData(0);
	}

    /// <summary>
    /// Handles a click forwarded by a slot button. Placeholders have no data and are ignored, and a
    /// repeat click on the slot that already holds the visible panel changes nothing.
    /// </summary>
    private void OnElementClicked(ViewPresenter presenter) 
    {
        var presenterItem = presenter.GetComponent<WarehouseLinkingItemPresenter>();
        if (presenterItem == null) 
        {
            return;
        }

        if (presenterItem.LinkUiData == null) 
        {
            return;
        }
        
		if (_currentElementItem == presenterItem && _linkingPanel.IsVisible) 
		{
			return;
		}

        if (presenterItem.LinkUiData.LinkedToBuilding != null) 
        {
            SetupWindowData(presenterItem.LinkUiData.LinkedToBuilding);
        }

		// Clears the other slots before storing the new current item; the clicked slot sets its
		// own selection through its button handler.
		DeselectOtherSelected(presenterItem);

		_currentElementItem = presenterItem;
        
		// Attaches the panel only when the slot lies inside the content rect within the
		// kSlotBoarder margin, and hides it otherwise.
		if (CheckIsSlotItemInContentRect()) 
		{
        	_linkingPanel.AttachToLinkingElement(presenterItem);
		} 
		else 
		{
			_linkingPanel.Hide();
		}

		OnChangedSelectedState();
    }

	private void DeselectOtherSelected(WarehouseLinkingItemPresenter linkingItem) 
	{
		for (var i = 0; i < _linkingItems.Count; i++) 
		{
			// Equals with null is false for every slot, so a null argument deselects them all.
			if (_linkingItems[i].Equals(linkingItem))
			{
				continue;
			}
		
			_linkingItems[i].SetSelected(false);
		}
	}

	private void UpdateScroll() 
	{
    }

    /// <summary>
    /// Callback for each element the scroll creates; the presenter may sit on a child object.
    /// Unsubscribing first keeps one click handler per slot.
    /// </summary>
    private void OnAddScrollItem(GameObject item) 
    {
		var presenterItem = item.GetComponentInChildren<WarehouseLinkingItemPresenter>();
		if (presenterItem == null) 
		{
			return;
		}
		
		presenterItem.UnsubscribeOnElementSelect(OnElementClicked);
		presenterItem.SubscribeOnElementSelect(OnElementClicked);

        _linkingItems.Add(presenterItem);
	}

	/// <summary>
	/// Callback for each element the scroll removes. Dropping the presenter from _linkingItems is
	/// what lets RemovePresenters reach the new last slot on its next pass.
	/// </summary>
	private void OnRemoveScrollItem(GameObject item) 
	{
		var presenterItem = item.GetComponentInChildren<WarehouseLinkingItemPresenter>();
		if (presenterItem == null) 
		{
			return;
		}
		
		presenterItem.UnsubscribeOnElementSelect(OnElementClicked);

        _linkingItems.Remove(presenterItem);
	}

    private void HandleOnElementTransformChanged(Vector3 delta)
    {
        var magnitude = delta.magnitude;

        // With the defaults 0.025 and 50, a move of 0.01 or 80 is ignored, while a move of 3 hides
        // the panel.
        if (magnitude < _minDelta || magnitude > _maxDelta)
        {
		    return;
        }

        if (_linkingPanel.IsVisible)
        {
		    _linkingPanel.Hide();
            OnChangedSelectedState();
        }
    }

    private bool CheckIsSlotItemInContentRect()
    {
        if (_currentElementItem == null)
        {
            return false;
        }

        var rectTransform = _currentElementItem.transform.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return false;
        }
        
		return _customScroll.CheckIsItemInContentRect(rectTransform, true, kSlotBoarder);
    }

    private void OnChangedSelectedState()
    {
        // The info panel is hidden only while the link panel is open over a slot in the bottom
        // border of the content, and the counter panel only for the bottom-right corner; both
        // checks use a 0.025 threshold.
        if (_linkingPanel.IsVisible && CheckIsSlotInBottomOfTheContentRect())
        {
            _infoPanel.SetActive(false);
        }
        else
        {
            _infoPanel.SetActive(true);
        }

        if (_linkingPanel.IsVisible && CheckIsSlotInBottomRightCornerOfTheContentRect())
        {
            _counterPanel.SetActive(false);
        }
        else
        {
            _counterPanel.SetActive(true);
        }
    }

    private bool CheckIsSlotInBottomOfTheContentRect()
    {
        if (_currentElementItem == null)
        {
            return false;
        }

        var rectTransform = _currentElementItem.transform.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return false;
        }

        return _customScroll.CheckIsItemInBottomBorder(rectTransform, 0.025f);
    }

    private bool CheckIsSlotInBottomRightCornerOfTheContentRect()
    {
        if (_currentElementItem == null)
        {
            return false;
        }

        var rectTransform = _currentElementItem.transform.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return false;
        }

        return _customScroll.CheckIsItemInBottomRightCorner(rectTransform, 0.025f);
    }

	/// <summary>
	/// Resizes the slot pool by whole rows of three. With fewer than 6 buildings, a larger pool
	/// shrinks to 6 and a smaller one grows: 2 slots need 4 more, rounded up to 6, giving 8. With 6
	/// or more buildings, missing slots are added rounded up to a row (6 slots and 7 buildings add
	/// 3, giving 9). Surplus slots are removed rounded down (12 slots and 7 buildings remove 3,
	/// giving 9).
	/// </summary>
	private void CheckItemsCount(int dataCount) 
	{
		if (dataCount < _minPresenterCount) 
		{
            if (_linkingItems.Count > _minPresenterCount) 
            {
				var count = _linkingItems.Count - _minPresenterCount;
                RemovePresenters(count);
            } 
            else if (_linkingItems.Count < _minPresenterCount)
            {
                var count = Mathf.CeilToInt((_minPresenterCount - _linkingItems.Count) / (float)_itemsInRow);
                count *= _itemsInRow;
			    AddPresenters(count);
            }
		} 
		else if (dataCount >= _minPresenterCount) 
		{
			if (dataCount > _linkingItems.Count) 
			{
				var count = Mathf.CeilToInt((dataCount - _linkingItems.Count) / (float)_itemsInRow);
                count *= _itemsInRow;
				AddPresenters(count);
			} 
			else if (dataCount < _linkingItems.Count) 
			{
                var count = (_linkingItems.Count - dataCount) / _itemsInRow;
                count *= _itemsInRow;
				RemovePresenters(count);
			}
		} 
		else if (dataCount < _linkingItems.Count) 
		{
			var count = (_linkingItems.Count - dataCount) / _itemsInRow;
            count *= _itemsInRow;
			RemovePresenters(count);
		}

		// Clears the selection on every slot left after the resize.
		DeselectOtherSelected(null);
	}

	/// <summary>
	/// Each pass removes the parent of the current last slot, which is the element the scroll
	/// holds.
	/// </summary>
	private void RemovePresenters(int count) 
	{
		for (var i = 0; i < count; i++) 
		{
			var time = _linkingItems[_linkingItems.Count - 1].transform.parent;
			
			_customScroll.RemoveElement(time, OnRemoveScrollItem);
		}
	}

	private void AddPresenters(int count) 
	{
		for (var i = 0; i < count; i++) 
		{
			_customScroll.AddScrollElement(OnAddScrollItem);
		}
	}

	private void SetupCounterData(int buildingCounts) 
	{
		// Shows the building count over the slot count; for example, 4 buildings in a pool of 6
		// gives 4/6.
		var content = string.Format("{0}/{1}", buildingCounts, _linkingItems.Count);
		_counterLabel.SetText(content);
	}
}
