/*
 * Warehouse linking window controller. The constructor creates and hides the view and stores the
 * linking type. The Init and UpdateData overloads reinitialize the presenter for a linking type
 * with either no target, a building or a conveyor.
 */
using System;
using Core.Messaging;
using InventorySystem.Models;

public class WarehouseLinkingWindowController : BaseWindowController
{
    private WarehouseLinkingWindowPresenter _warehousePresenter;
    private LinkingBuildingType _linkingType;

    public WarehouseLinkingWindowController(WindowsPriority priority, LinkingBuildingType type) : base(priority)
    {
        _type = WindowType.WarehouseLinkingWindow;
        _linkingType = type;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();

        _warehousePresenter = _presenter as WarehouseLinkingWindowPresenter; 
    }

    public WarehouseLinkingWindowPresenter Presenter
    {
        get { return _warehousePresenter; }
    }

    public override void Init()
    {
        // Uses the type given to the constructor or to the last UpdateData call.
        _warehousePresenter.Init(_linkingType);
    }

    public void Init(IBuildingController building)
    {
        if (building == null)
        {
            _warehousePresenter.Init(_linkingType);
        }
        else {
            _warehousePresenter.Init(_linkingType, building);
        }
    }

    public void UpdateData(IBuildingController building, LinkingBuildingType type)
    {
        // Stored so that later parameterless Init calls reuse this type.
        _linkingType = type;

        if (building == null)
        {
            _warehousePresenter.Init(_linkingType);
        }
        else {
            _warehousePresenter.Init(_linkingType, building);
        }
    }

    public void Init(IWarehouseConveyor conveyor, LinkingBuildingType type)
    {
        // Uses the passed type without storing it, so later Init calls keep the previous one.
        _warehousePresenter.Init(type, conveyor);
    }
}
