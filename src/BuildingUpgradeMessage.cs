/*
 * Message payload naming the building controller involved in an upgrade, set by the constructor.
 */
using UnityEngine;


public class BuildingUpgradeMessage : Core.Messaging.MessageBase
{
    public BuildingUpgradeMessage(IBuildingController controller)
    {
        Controller = controller;
    }

    public IBuildingController Controller { get; set; }
}
