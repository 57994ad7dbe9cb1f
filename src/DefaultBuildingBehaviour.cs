/*
 * Minimal behaviour presenter that stores the controller given to Init and returns it as
 * BaseController, with no visuals of its own.
 */
using UnityEngine;

public class DefaultBuildingBehaviour : BuildingBehaviourPresenter
{
    private IBuildingBehaviourController _baseController;

    public override IBuildingBehaviourController BaseController
    {
        get { return _baseController; }
    }

    public override void Init(IBuildingBehaviourController controller)
    {
        _baseController = controller;
    }
}
