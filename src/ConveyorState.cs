/*
 * Serializable state for warehouse storage and conveyors, each keeping a list of
 * ConveyorContainerState entries that wrap a WeedContainerState. The factory methods create these
 * lists, so new instances need no null checks before adding entries.
 */
using System;
using System.Collections.Generic;


public class StorageState
{
    public int Capacity;
    public List<ConveyorContainerState> Containers;

    /// <summary>
    /// Capacity stays 0 here; only the container list is created.
    /// </summary>
    public static StorageState CreateEmpty()
    {
        var result = new StorageState();
        result.Containers = new List<ConveyorContainerState>();
        return result;
    }
}


public class ConveyorState
{
    public int Capacity;
    public bool PauseDelivering;
    public List<ConveyorContainerState> Containers;
    public ConveyorContainerState DeliveringContainer;

    public static ConveyorState CreateEmpty()
    {
        ConveyorState result = new ConveyorState();
        // A new conveyor gets capacity 5, with delivery not paused and no delivering container.
        result.Capacity = 5;
        result.PauseDelivering = false;
        result.Containers = new List<ConveyorContainerState>();
        result.DeliveringContainer = null;
        return result;
    }
}


public class ConveyorContainerState
{
	public WeedContainerState ContainerState;
	public DateTime? ActionTime;
    public bool isHoldState; 

	/// <summary>
	/// ActionTime stays null and isHoldState stays false.
	/// </summary>
	public static ConveyorContainerState CreateDefault()
	{
		return new ConveyorContainerState()
		{
			ContainerState = WeedContainerState.CreateDefault()
		};
	}
}
