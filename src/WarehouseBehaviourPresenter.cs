using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Binds conveyor presenter i to conveyor i of the warehouse, also for conveyors added by a level
/// up; spare presenters are hidden. The storage places take the storage's slots. While this is
/// enabled, every jar of the storage and of the conveyors stands on the place of its slot, and the
/// jar that a conveyor delivers on that conveyor's delivering place.
/// </summary>
public class WarehouseBehaviourPresenter : BuildingBehaviourPresenter<WarehouseBehaviourController>
{
    [SerializeField]
    private ConveyorPresenter[] _conveyors = new ConveyorPresenter[0];
    [SerializeField]
    private ContainerPlace[] _storagePlaces = new ContainerPlace[0];
    [SerializeField]
    private ConveyorContainerPresenter _conveyorContainerPrefab;

    private ContainersPresentersHolder _containers;
    private readonly List<ConveyorContainer> _shown = new List<ConveyorContainer>();

    protected override void Init()
    {
        _containers = new ContainersPresentersHolder(_conveyorContainerPrefab);
        for (int i = 0; i < _storagePlaces.Length; i++)
        {
            _storagePlaces[i].Init(Controller.Storage);
        }

        BindConveyors();
        Controller.Conveyors.CollectionChanged += (sender, e) => BindConveyors();
        Controller.Storage.QueueChanged += UpdateContainers;
    }

    private void OnEnable()
    {
        UpdateContainers();
    }

    /// <summary>
    /// Jars are recycled on disable and put back by OnEnable.
    /// </summary>
    private void OnDisable()
    {
        if (_containers == null)
        {
            return;
        }

        _containers.RecycleAll();
        _shown.Clear();
    }

    private void BindConveyors()
    {
        for (int i = 0; i < _conveyors.Length; i++)
        {
            bool used = i < Controller.Conveyors.Count;
            _conveyors[i].gameObject.SetActive(used);
            if (used && ConveyorPresenter.Find(Controller.Conveyors[i]) != _conveyors[i])
            {
                _conveyors[i].Init(Controller.Conveyors[i]);
                Controller.Conveyors[i].Changed += UpdateContainers;
            }
        }

        UpdateContainers();
    }

    /// <summary>
    /// Each jar's view is put on the place of its slot, and the views of jars that left the
    /// warehouse go back to the pool. Nothing is shown before Init or while this is disabled.
    /// </summary>
    private void UpdateContainers()
    {
        if (Controller == null || !isActiveAndEnabled)
        {
            return;
        }

        var shown = new List<ConveyorContainer>();
        for (int i = 0; i < Controller.Storage.Containers.Count && i < _storagePlaces.Length; i++)
        {
            ShowContainer(Controller.Storage.Containers[i], _storagePlaces[i].transform, shown);
        }

        for (int i = 0; i < Controller.Conveyors.Count && i < _conveyors.Length; i++)
        {
            var slots = Controller.Conveyors[i].QueueSlots;
            var places = _conveyors[i].Places;
            for (int j = 0; j < slots.Count && j < places.Length; j++)
            {
                ShowContainer(slots[j] == null ? null : slots[j].Item, places[j].transform, shown);
            }

            ShowContainer(Controller.Conveyors[i].DeliveringContainer.Value, _conveyors[i].DeliveringPlace, shown);
        }

        foreach (var container in _shown.Except(shown))
        {
            _containers.RemoveContainer(container);
        }

        _shown.Clear();
        _shown.AddRange(shown);
    }

    private void ShowContainer(ConveyorContainer container, Transform place, List<ConveyorContainer> shown)
    {
        if (container == null)
        {
            return;
        }

        var presenter = _containers.GetContainer(container) ?? _containers.CreateContainer(container, place);
        presenter.transform.SetParent(place);
        presenter.transform.position = place.position;
        container.Position.Set(place.position, false);
        shown.Add(container);
    }
}
