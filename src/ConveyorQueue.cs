/*
 * Binds the generic live queue controller to conveyor containers for ConveyorController.
 */
using QueueSlot = LiveQueueController<ConveyorContainer>.QueueToken;

public class ConveyorQueue : LiveQueueController< ConveyorContainer > { }
