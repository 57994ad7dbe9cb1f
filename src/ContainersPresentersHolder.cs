/*
 * Keeps one ConveyorContainerPresenter per ConveyorContainer controller, creates presenters from a
 * prefab, and recycles them on removal. Presenters are found by a linear search over the list,
 * comparing each presenter's Controller. CreateContainer hooks RemoveContainer to the controller's
 * RemovingRequested event, so a removal request from the controller recycles its presenter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContainersPresentersHolder
{
    private readonly ConveyorContainerPresenter _containerPref;
    private readonly List<ConveyorContainerPresenter> _containers = new List<ConveyorContainerPresenter>();

    public ContainersPresentersHolder(ConveyorContainerPresenter containerPrefab)
    {
        _containerPref = containerPrefab;
    }

    public ConveyorContainerPresenter CreateContainer(ConveyorContainer controller, Transform rootTransform)
    {
        // Asking twice for the same controller logs an error and moves the existing presenter
        // under the new root instead of creating a second one.
        ConveyorContainerPresenter presenter = GetContainer(controller);
        if (presenter != null)
        {
            UnityEngine.Debug.LogError("Trying to create second container presenter for same controller");
            presenter.gameObject.transform.SetParent(rootTransform);
            return presenter;
        }

        presenter = ConveyorContainerPresenter.Create(controller, _containerPref, rootTransform);
        controller.RemovingRequested += RemoveContainer;
        _containers.Add(presenter);
        return presenter;
    }

    public bool ContainsContainer(ConveyorContainer controller)
    {
        // Returns true only when a presenter for this controller is in the list.
        return _containers.Find(c => c.Controller == controller) != null;
    }

    public ConveyorContainerPresenter GetContainer(ConveyorContainer controller)
    {
        return _containers.Find(c => c.Controller == controller);
    }

    public void RemoveContainer(ConveyorContainerPresenter container)
    {
        _containers.Remove(container);
        container.Recycle();
    }

    public void RemoveContainer(ConveyorContainer controller)
    {
        ConveyorContainerPresenter presenter = GetContainer(controller);
        // Does nothing when no presenter is registered for the controller.
        if (presenter != null)
        {
            RemoveContainer(presenter);
        }
    }
    
    public void RecycleAll()
    {
        foreach (var container in _containers)
        {
            container.Recycle();
        }

        // The list is cleared only after the loop, because removing items during a foreach would
        // throw.
        _containers.Clear();
    }
}
