/*
 * Moves conveyor containers between holders. The holder list is every conveyor of the warehouse
 * controller plus its storage, and it is rebuilt whenever the conveyor collection changes.
 * MoveContainer finds the holder that currently owns the container and then picks a reorder, a
 * swap or a plain move based on the target place.
 */
using System;
using System.Collections.Generic;

public class ContainersTransferSystem
{
    readonly WarehouseBehaviourController _warehouseBehaviourController;
    readonly List<IContainerHolder> _contanerHolders = new List<IContainerHolder>();

    public ContainersTransferSystem(WarehouseBehaviourController warehouseBehaviourController)
    {
        _warehouseBehaviourController = warehouseBehaviourController;
        _warehouseBehaviourController.Conveyors.CollectionChanged += (sender, args) => RefreshContainerHoldersList();
        RefreshContainerHoldersList();
    }

    public bool TryMoveContainer(IContainerHolder source, IContainerHolder destination,
            ConveyorContainer container)
    {
        // A full destination rejects the move before the source is touched, so nothing changes
        // when false is returned; otherwise the container is appended rather than placed at a
        // position.
        if (!destination.HasAvailableSpace)
            return false;

        source.Remove(container);
        destination.Add(container);

        return true;
    }

    public void MoveContainer(ContainerPlace containerPlace, ConveyorContainer container)
    {
        // List.Find returns null when no holder contains the container.
        var sourceHolder = _contanerHolders.Find(h => h.ConveyorContainers.Contains(container));
        var destinationHolder = containerPlace.ContainerHolder;

        // The same holder only reorders; a full different holder trades the dragged container for
        // the one at the target position; otherwise the container is inserted at that position.
        if (sourceHolder == destinationHolder)
            MoveInsideHolder(destinationHolder, container, containerPlace);
        else if (!destinationHolder.HasAvailableSpace)
            SwapContainers(sourceHolder, destinationHolder, containerPlace, container);
        else
            MoveBetweenHolders(sourceHolder, destinationHolder, containerPlace, container);
    }

    #region Helpers

    void RefreshContainerHoldersList()
    {
        _contanerHolders.Clear();
        _contanerHolders.AddRange(_warehouseBehaviourController.Conveyors);
        _contanerHolders.Add(_warehouseBehaviourController.Storage);
    }

    static void SwapContainers(IContainerHolder source, IContainerHolder destination, ContainerPlace containerPlace, ConveyorContainer container)
    {
        // Example: dropping A onto slot 2 of a full holder that has B there puts A in B's slot and
        // B in A's old slot in the source.
        var tempContrainer = destination.GetContainer(containerPlace.Position);
        destination.Replace(tempContrainer, container);
        source.Replace(container, tempContrainer);
    }

    static void MoveInsideHolder(IContainerHolder holder, ConveyorContainer container, ContainerPlace containerPlace)
    {
        if(holder.GetPosition(container) == containerPlace.Position)
            return;
        
        holder.Move(container, containerPlace.Position);
    }

    static void MoveBetweenHolders(IContainerHolder source, IContainerHolder destination, ContainerPlace containerPlace, ConveyorContainer container)
    {
        source.Remove(container);
        destination.Insert(containerPlace.Position, container);
    }
    #endregion
}
