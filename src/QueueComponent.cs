/*
 * Moves the humans of a cashbox queue between scene waypoints, driven by the controller's slot
 * collection. Init must run before anything else: it subscribes to slot changes and initialises
 * every point, and OnDestroy drops the subscription again.
 */
using System.Collections.Specialized;
using UnityEngine;

/// <summary>
/// The scene side of a cashbox queue: the human in slot i walks to slot point i.
/// </summary>
public class QueueComponent : MonoBehaviour
{
    [SerializeField]
    private Waypoint[] _slotPoints;

    public HumanQueueController Controller { get; private set; }

    public void Init(HumanQueueController controller)
    {
        Controller = controller;
        // Only later changes move anyone, so humans already in the slots keep their waypoint until
        // the collection next changes.
        Controller.Slots.CollectionChanged += Slots_CollectionChanged;
        foreach (var point in _slotPoints ?? new Waypoint[0])
        {
            point.Init();
        }
    }

    private void OnDestroy()
    {
        if (Controller != null)
        {
            Controller.Slots.CollectionChanged -= Slots_CollectionChanged;
        }
    }

    private void Slots_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_slotPoints == null)
        {
            return;
        }

        // Slots past the last point, and points past the last slot, are left untouched.
        for (int i = 0; i < Controller.Slots.Count && i < _slotPoints.Length; i++)
        {
            var token = Controller.Slots[i];
            // Empty slots and humans without a presenter are skipped.
            var presenter = token == null || token.IsEmpty ? null : token.Item.GetPresenter();
            if (presenter != null)
            {
                presenter.Waypoint.Set(_slotPoints[i].WaypointController);
            }
        }
    }
}
