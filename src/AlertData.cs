/// <summary>
/// An alert that a building currently shows.
/// </summary>
public class AlertData
{
    public AlertData(GameConstants.BuildingAlerts.AlertType alertType)
    {
        AlertType = alertType;
    }

    public GameConstants.BuildingAlerts.AlertType AlertType { get; private set; }
}
