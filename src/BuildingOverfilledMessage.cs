/*
 * Message payload reporting whether a building behaviour is overfilled. The constructor sets both
 * values, and both stay publicly settable afterwards.
 */
using UnityEngine;


public class BuildingOverfilledMessage : Core.Messaging.MessageBase
{
    public BuildingOverfilledMessage(IBuildingBehaviour controller, bool isOverfilled)
    {
        Controller = controller;
        IsOverfilled = isOverfilled;
    }

    public IBuildingBehaviour Controller { get; set; }
    public bool IsOverfilled { get; set; }
}
