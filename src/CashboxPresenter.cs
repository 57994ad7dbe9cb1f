/*
 * Binds a cashbox controller to this scene object: it stores the controller, makes sure a queue
 * component exists and pushes the object's position into the controller.
 */
using UnityEngine;

/// <summary>
/// The scene side of one cashbox and its queue.
/// </summary>
public class CashboxPresenter : MonoBehaviour
{
    [SerializeField]
    private QueueComponent _queueComponent;

    public CashboxController Controller { get; private set; }

    public QueueComponent QueueComponent
    {
        get { return _queueComponent; }
    }

    public void Init(CashboxController controller)
    {
        Controller = controller;
        if (_queueComponent == null)
        {
            // Uses a child's queue component first, otherwise adds one here.
            _queueComponent = GetComponentInChildren<QueueComponent>() ?? gameObject.AddComponent<QueueComponent>();
        }

        _queueComponent.Init(controller.Queue);
        controller.Position.Set(transform.position, false);
    }
}
