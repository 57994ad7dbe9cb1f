/*
 * Creates the building info window view and feeds it a building and an upgrade price. Init must
 * run first, because it creates the presenter that UpdateData and SetUpdatePrice call into. Init
 * also records the building in the public buildingPresenter property.
 */
using System;

public class BuildingInfoWindowController : BaseWindowController
{
    BuildingInfoWindowPresenter _buildingInfoWindowPresenter;
    public BuildingPresenter buildingPresenter { get; private set; }

    public BuildingInfoWindowController()
    {
    }

    public void Init(BuildingPresenter buildingPresenter)
    {
        _type = WindowType.BuildingInfoWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _buildingInfoWindowPresenter = _presenter as BuildingInfoWindowPresenter;
        _buildingInfoWindowPresenter.Init();
        UpdateData(buildingPresenter);
    }

    private void UpdateData(BuildingPresenter buildingPresenter)
    {
        this.buildingPresenter = buildingPresenter;
        _buildingInfoWindowPresenter.UpdateBuiding(buildingPresenter);
    }

    public void SetUpdatePrice(int price)
    {
        _buildingInfoWindowPresenter.SetUpdatePrice(price);
    }
}
