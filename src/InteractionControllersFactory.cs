/*
 * Maps a serialized controller type to a new controller instance.
 */
using UnityEngine;

public class InteractionControllersFactory
{
    public static IInteractionController CreateControllerByType(InteractiveComponent.InteractionControllerType type)
    {
        IInteractionController controller = null;
        switch (type)
        {
            case InteractiveComponent.InteractionControllerType.Building:
                controller = new BuildingInteractionController();
                break;
            case InteractiveComponent.InteractionControllerType.Billboard:
                controller = new BillboardInteractionController();
                break;
            // None also lands here, so it logs an error and returns null. The caller then leaves
            // the component without a controller.
            default:
                Debug.LogError("InteractionControllersFactory CreateControllerByType: unknown type == " + type);
                break;
        }

        return controller;
    }
}
