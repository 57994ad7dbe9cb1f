/*
 * Holds one alert prefab per alert type on a prefab loaded from Resources, and maps an alert type
 * to its prefab. Load fetches that prefab once and caches it in a static field shared by all
 * callers. BuildingAlertsSpritesPresenter.Init calls GetPresenterForType for each available alert
 * and instantiates the result. The returned presenters are assets, not scene instances.
 */
using UnityEngine;

public class BuildingAlertsComponent: MonoBehaviour
{
    /// <summary>
    /// Prefab references set in the inspector; each field serves the alert type it is returned for
    /// in GetPresenterForType.
    /// </summary>
    [SerializeField]
    private BuildingAlertPresenter _alertWaterPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertWaterAutomatedPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertPlantPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertHarvestPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertHarvestAutomatedPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertDeliverPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertNoSellerPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertNoStockPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertGrowingPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertGrowingAutomatedPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertTradingPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertTradingAutomatedPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertDeliveringPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertDeliveringAutomatedPresenter;
    [SerializeField]
    private BuildingAlertPresenter _alertNoRoutePresenter;
    
    /// <summary>
    /// Static cache written only by Load.
    /// </summary>
    private static BuildingAlertsComponent _cached = null;
    
    public static BuildingAlertsComponent Load()
    {
        // A null result looks the same as an empty cache, so a failed load is retried on every
        // call.
        if (null != _cached)
            return _cached;

        BuildingAlertsComponent resultSprites = null;
        var fileName = "UI/BuildingAlertSprites";

        // Resources.Load with a component type loads the prefab at
        // Resources/UI/BuildingAlertSprites and returns the component on it, or null if there is
        // none.
        resultSprites = Resources.Load<BuildingAlertsComponent>(fileName);
        _cached = resultSprites;
        return resultSprites;
    }
    
    public BuildingAlertPresenter GetPresenterForType(GameConstants.BuildingAlerts.AlertType alertType)
    {
        switch (alertType)
        {
            case GameConstants.BuildingAlerts.AlertType.Water:
                return _alertWaterPresenter;
            case GameConstants.BuildingAlerts.AlertType.WaterAutomated:
                return _alertWaterAutomatedPresenter;
            case GameConstants.BuildingAlerts.AlertType.Plant:
                return _alertPlantPresenter;
            case GameConstants.BuildingAlerts.AlertType.Harvest:
                return _alertHarvestPresenter;
            case GameConstants.BuildingAlerts.AlertType.HarvestAutomated:
                return _alertHarvestAutomatedPresenter;
            case GameConstants.BuildingAlerts.AlertType.NoSeller:
                return _alertNoSellerPresenter;
            case GameConstants.BuildingAlerts.AlertType.NoStock:
                return _alertNoStockPresenter;
            case GameConstants.BuildingAlerts.AlertType.Deliver:
                return _alertDeliverPresenter;
            case GameConstants.BuildingAlerts.AlertType.Growing:
                return _alertGrowingPresenter;
            case GameConstants.BuildingAlerts.AlertType.GrowingAutomated:
                return _alertGrowingAutomatedPresenter;
            case GameConstants.BuildingAlerts.AlertType.Trading:
                return _alertTradingPresenter;
            case GameConstants.BuildingAlerts.AlertType.TradingAutomated:
                return _alertTradingAutomatedPresenter;
            case GameConstants.BuildingAlerts.AlertType.Delivering:
                return _alertDeliveringPresenter;
            case GameConstants.BuildingAlerts.AlertType.DeliveringAutomated:
                return _alertDeliveringAutomatedPresenter;
            case GameConstants.BuildingAlerts.AlertType.NoRoutes:
                return _alertNoRoutePresenter;
        }
        // Reached only for a type without a case; the caller gets null, and Init would then fail
        // on its .gameObject access.
        Debug.LogWarning("Unknown alertType == " + alertType, this);
        return null;
    }

}
