/*
 * Controls the buy-info window for a building that is not yet bought. Init binds the window view
 * and shows the given building, and UpdateData switches the window to another building. A buy
 * click on the view is re-raised as BuildingBuyRequested. The class has no constructor of its own,
 * so it uses the base default, MiddlePriority.
 */
using System;

public class BuildingBuyingInfoWindowController : BaseWindowController
{
    private BuildingBuyingInfoWindowPresenter _buildingBuyingInfoWindowPresenter;
    private IBuildingController _currentBuyingInfo;

    public event Action BuildingBuyRequested;

    public IBuildingController CurrentBuyingInfo { get { return _currentBuyingInfo; } }

    public void Init(IBuildingController buyingInfo)
    {
        _type = WindowType.BuildingBuyingInfoWindow;

        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();
        _buildingBuyingInfoWindowPresenter = _presenter as BuildingBuyingInfoWindowPresenter;

        UpdateData(buyingInfo);
    }

    public void UpdateData(IBuildingController buyingInfo)
    {
        // A bought building is rejected with a warning, and the previous building stays shown.
        if (buyingInfo.IsBought.Value)
        {
            UnityEngine.Debug.LogWarning("[BuildingBuyingInfoWindowController] UpdateData for bought building!");
            return;
        }

        _currentBuyingInfo = buyingInfo;
        _buildingBuyingInfoWindowPresenter.UpdateBuilding(buyingInfo);

        // Removing before adding keeps a single subscription across repeated updates.
        _buildingBuyingInfoWindowPresenter.BuildingBuyRequested -= Presenter_OnBuyingBuildingClicked;
        _buildingBuyingInfoWindowPresenter.BuildingBuyRequested += Presenter_OnBuyingBuildingClicked;
    }

    #region PresenterCallbacks

    private void Presenter_OnBuyingBuildingClicked()
    {
        if (BuildingBuyRequested != null)
            BuildingBuyRequested.Invoke();
    }

    #endregion
}
