using UnityEngine;

/// <summary>
/// The scene object under which the alert icons of all buildings are kept; made on first use.
/// </summary>
public static class BuildingAlertsContainer
{
    private static Transform _containerTransform;

    public static Transform ContainerTransform
    {
        get
        {
            if (_containerTransform == null)
            {
                _containerTransform = new GameObject("BuildingAlertsContainer").transform;
            }

            return _containerTransform;
        }
    }
}
