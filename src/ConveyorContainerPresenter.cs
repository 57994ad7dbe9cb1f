using UnityEngine;

/// <summary>
/// A jar on a warehouse board or conveyor. It shows the jar through the WeedContainerPresenter on
/// the same object, and a drag that rests on a container place moves the jar there; the jar is
/// locked while dragged and drawn half transparent.
/// </summary>
[RequireComponent(typeof(WeedContainerPresenter))]
public class ConveyorContainerPresenter : MonoBehaviour
{
    private const float DraggedAlpha = 0.5f;

    private WeedContainerPresenter _weedContainer;
    private ContainerDragController _dragController;

    public ConveyorContainer Controller { get; private set; }

    /// <summary>
    /// The instance comes from the pool by prefab name and sits on the root.
    /// </summary>
    public static ConveyorContainerPresenter Create(ConveyorContainer controller, ConveyorContainerPresenter prefab, Transform root)
    {
        var go = ObjectPoolManager.GetObject(prefab.name);
        go.transform.position = root.position;
        go.transform.rotation = root.rotation;
        go.transform.SetParent(root);
        var presenter = go.GetComponent<ConveyorContainerPresenter>();
        presenter.Init(controller);
        return presenter;
    }

    public void Init(ConveyorContainer controller)
    {
        Controller = controller;
        _weedContainer.Init(controller.WeedContainer);
        _dragController.OnContainerPut += DragController_OnContainerPut;
        _dragController.Dragging.ValueChanged += DragController_DraggingChanged;
        _dragController.Transperent.ValueChanged += DragController_TransperentChanged;
    }

    /// <summary>
    /// The object goes back to the pool through the jar presenter.
    /// </summary>
    public void Recycle()
    {
        _dragController.OnContainerPut -= DragController_OnContainerPut;
        _dragController.Dragging.ValueChanged -= DragController_DraggingChanged;
        _dragController.Transperent.ValueChanged -= DragController_TransperentChanged;
        Controller.Locked.Set(false);
        Controller = null;
        _weedContainer.Recycle();
    }

    private void Awake()
    {
        _weedContainer = GetComponent<WeedContainerPresenter>();
        _dragController = new ContainerDragController(GetComponent<DragObjectController>());
    }

    private void DragController_OnContainerPut(ContainerPlace place)
    {
        if (Controller == null || place == null || place.ContainerHolder == null)
        {
            return;
        }

        place.ContainerHolder.ContainersTransferSystem.MoveContainer(place, Controller);
    }

    private void DragController_DraggingChanged(bool dragging)
    {
        Controller.Locked.Set(dragging);
    }

    private void DragController_TransperentChanged(bool transparent)
    {
        _weedContainer.ShowContainers(transparent ? DraggedAlpha : 1f);
    }
}
