/*
 * An ordered row of conveyor containers addressed by int position. Containers can be added,
 * inserted, moved, replaced or removed, and looked up by position or the other way round. It also
 * reports whether space is left and exposes its ContainersTransferSystem.
 */
using System.Collections.Generic;

public interface IContainerHolder
{
    bool HasAvailableSpace { get; }

    List<ConveyorContainer> ConveyorContainers { get; }

    ContainersTransferSystem ContainersTransferSystem { get; }

    int Add(ConveyorContainer container);

    void Insert(int position, ConveyorContainer container);

    void Remove(ConveyorContainer container);

    void Move(ConveyorContainer container, int position);

    void Replace(ConveyorContainer oldContainer, ConveyorContainer newContainer);

    ConveyorContainer GetContainer(int position);

    int GetPosition(ConveyorContainer container);
}
