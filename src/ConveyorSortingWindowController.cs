/*
 * Creates the hidden conveyor sorting window and relays its sorting changes. The constructor
 * subscribes to the presenter's change event once, and InitController later points the presenter
 * at a conveyor and a screen position.
 */
using System;
using UnityEngine;

public class ConveyorSortingWindowController : BaseWindowController
{
    public event Action<ConveyorSortingType, ConveyorController> OnSortingTypeChangedEvent;

    private ConveyorSortingWindowPresenter _sortingPresenter;

    public ConveyorSortingWindowController(WindowsPriority priority, ConveyorController controller) : base(priority)
    {
        _type = WindowType.ConveyorSortingWindow;
        _presenter = CreateWindowView(_canvas, _type);
        _presenter.Hide();

        _sortingPresenter = _presenter as ConveyorSortingWindowPresenter;

        _sortingPresenter.OnSortingTypeChangedEvent += OnSortingTypeChanged;
    }
    
    public void InitController(ConveyorController controller, Vector3 winPos)
    {
        _sortingPresenter.Init(controller, winPos);
    }

    /// <summary>
    /// Passes the new sorting type and conveyor on to outside listeners; with none attached, the
    /// change is simply dropped.
    /// </summary>
    private void OnSortingTypeChanged(ConveyorSortingType type, ConveyorController controller)
    {
        if (OnSortingTypeChangedEvent != null)
        {
            OnSortingTypeChangedEvent(type, controller);
        }
    }
}
