/*
 * Waits for the first change of a building's look and then succeeds; the building key is resolved
 * through the context first. The handler unsubscribes itself, so later changes are ignored.
 */
using System;
using Core.Data;

[System.Serializable]
[CoreEditor.Category("GameActions")]
public class WaitForBuildingEntering : Behaviour.TreeNode
{
    public string BuildingKey;

    [System.NonSerialized]
    private IBuildingController _building;

    protected override void OnStart()
    {
        BuildingKey = Context.EvaluateKey(BuildingKey);
        _building = Game.Controller.City.GetBuilding(BuildingKey);
        _building.Look.Changed += BuildingLook_Changed;
        SetState(Behaviour.NodeState.Running);
    }

    void BuildingLook_Changed()
    {
        _building.Look.Changed -= BuildingLook_Changed;
        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
