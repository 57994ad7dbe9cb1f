/*
 * Succeeds once a building is bought. If the building is already bought, OnStart succeeds
 * immediately; otherwise the node keeps running and waits for the bought flag to change.
 */
using System;
using Behaviour;

[System.Serializable]
[CoreEditor.Category("GameActions")]
public class WaitForBuyBuilding : TreeNode
{
    public string BuildingKey;

    [System.NonSerialized]
    private IBuildingController _building;

    protected override void OnStart()
    {
        _building = Game.Controller.City.GetBuilding(BuildingKey);

        if (_building.IsBought.Value)
        {
            SetState(Behaviour.NodeState.Succeed);
        }
        else
        {
            _building.IsBought.ValueChanged += IsBuidingBought_ValueChanged;
            SetState(Behaviour.NodeState.Running);
        }
    }

    void IsBuidingBought_ValueChanged(bool isBought)
    {
        _building.IsBought.ValueChanged -= IsBuidingBought_ValueChanged;
        // Any change of the flag ends the wait, because the handler does not look at the isBought
        // value it receives.
        SetState(Behaviour.NodeState.Succeed);
    }

    public override NodeState Tick(float deltaTime)
    {
        return State;
    }
}
