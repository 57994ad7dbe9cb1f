/*
 * Keeps a building's shown alert list in step with its alert providers. The constructor picks the
 * alert types allowed for the building type, sorted by descending priority. If there are any, it
 * listens both to the provider collection and to each provider's AlertsChanged. Every change
 * rebuilds the list, keeping each allowed type that some provider contains, and raises
 * AlertsUpdated only if the resulting sequence of types differs. Dispose detaches these handlers
 * and clears the AlertsUpdated subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using System.Linq;
using static GameConstants.BuildingAlerts;
using BuildingType = GameConstants.BuildingConstants.BuildingType;

/// <summary>
/// Works out which alerts a building shows: of the alerts its type can show, those that any of its
/// providers reports, highest priority first. Nothing is shown while it is not Active.
/// </summary>
public class BuildingAlertsController : IDisposable
{
    /// <summary>
    /// A building type with no entry here gets an empty list and never shows alerts.
    /// </summary>
    private static readonly Dictionary<BuildingType, AlertType[]> _alertsByBuildingType = new Dictionary<BuildingType, AlertType[]>
    {
        {
            BuildingType.Manufacture, new[]
            {
                AlertType.Water, AlertType.WaterAutomated, AlertType.Plant, AlertType.Harvest, AlertType.HarvestAutomated,
                AlertType.Growing, AlertType.GrowingAutomated, AlertType.Deliver, AlertType.NoStock
            }
        },
        {
            BuildingType.Sell, new[]
            {
                AlertType.NoSeller, AlertType.NoStock, AlertType.Trading, AlertType.TradingAutomated, AlertType.Deliver
            }
        },
        {
            BuildingType.Warehouse, new[]
            {
                AlertType.Delivering, AlertType.DeliveringAutomated, AlertType.NoRoutes, AlertType.NoStock
            }
        }
    };

    private readonly IObservableReadonlyCollection<IAlertEventsProvider> _providers;
    private readonly List<IAlertEventsProvider> _subscribedProviders = new List<IAlertEventsProvider>();
    private List<AlertData> _activeAlerts = new List<AlertData>();
    private bool _active = true;

    public event Action AlertsUpdated;

    public BuildingAlertsController(BuildingType buildingType, IObservableReadonlyCollection<IAlertEventsProvider> providers)
    {
        _providers = providers;

        AlertType[] available;
        // A null provider collection also yields an empty list, and the early return below then
        // skips subscribing, so such a controller stays inert.
        AvailableAlerts = providers != null && _alertsByBuildingType.TryGetValue(buildingType, out available)
            ? available.OrderByDescending(a => AlertPriority[a]).ToArray()
            : new AlertType[0];

        if (!CanShowAlerts)
            return;

        _providers.CollectionChanged += Providers_CollectionChanged;
        SubscribeProviders();
        UpdateActiveAlerts();
    }

    /// <summary>
    /// Highest priority first.
    /// </summary>
    public AlertType[] AvailableAlerts { get; private set; }

    public bool CanShowAlerts
    {
        get { return AvailableAlerts.Length > 0; }
    }

    /// <summary>
    /// Highest priority first; empty while not Active.
    /// </summary>
    public IReadOnlyList<AlertData> ActiveAlerts
    {
        get { return _activeAlerts; }
    }

    public bool Active
    {
        get { return _active; }
        set
        {
            _active = value;
            UpdateActiveAlerts();
        }
    }

    public void Dispose()
    {
        if (_providers != null)
        {
            _providers.CollectionChanged -= Providers_CollectionChanged;
        }
        UnsubscribeProviders();
        // Clearing the event drops outside subscribers, so a disposed controller calls no one.
        AlertsUpdated = null;
    }

    private void Providers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SubscribeProviders();
        UpdateActiveAlerts();
    }

    private void SubscribeProviders()
    {
        // Rebuilding from scratch on each collection change avoids tracking which providers were
        // added or removed and prevents double subscriptions; null entries are skipped.
        UnsubscribeProviders();
        foreach (var provider in _providers)
        {
            if (provider == null)
                continue;

            provider.AlertsChanged += UpdateActiveAlerts;
            _subscribedProviders.Add(provider);
        }
    }

    private void UnsubscribeProviders()
    {
        foreach (var provider in _subscribedProviders)
        {
            provider.AlertsChanged -= UpdateActiveAlerts;
        }
        _subscribedProviders.Clear();
    }

    /// <summary>
    /// AlertsUpdated is raised only when the shown alerts change.
    /// </summary>
    private void UpdateActiveAlerts()
    {
        var alerts = new List<AlertData>();
        if (_active)
        {
            foreach (var alertType in AvailableAlerts)
            {
                // Example: with providers reporting NoStock and Deliver on a Sell building, the
                // list follows the sorted AvailableAlerts order, not the order in which the
                // providers report them.
                if (_subscribedProviders.Any(p => p.ContainsType(alertType)))
                {
                    alerts.Add(new AlertData(alertType));
                }
            }
        }

        // Types are compared in order, so the same alerts in the same order leave the list and
        // event untouched. Setting Active to false clears the list and raises the event only if
        // the list was non-empty.
        if (alerts.Select(a => a.AlertType).SequenceEqual(_activeAlerts.Select(a => a.AlertType)))
            return;

        _activeAlerts = alerts;
        if (AlertsUpdated != null)
        {
            AlertsUpdated();
        }
    }
}
