using System;

/// <summary>
/// Something inside a building that can raise building alerts.
/// </summary>
public interface IAlertEventsProvider
{
    event Action AlertsChanged;

    bool ContainsType(GameConstants.BuildingAlerts.AlertType type);
}
