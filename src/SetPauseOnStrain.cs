/*
 * Pauses or resumes the plant growing in the first planter of a grow-house building, but only when
 * that plant's strain name equals StrainKey. The node succeeds in OnStart whether or not a
 * matching plant was found.
 */
using System.Linq;

[System.Serializable]
[CoreEditor.Category("GameActions")]
public class SetPauseOnStrain : Behaviour.TreeNode
{
    public string BuildingKey;
    public string PlanterKey;
    public string StrainKey;
    public bool Pause;

    [System.NonSerialized]
    private IPlanterController _planterController;

    protected override void OnStart()
    {
        IBuildingController building = Game.Controller.City.GetBuilding(BuildingKey);
        GrowHouseBehaviourController behaviour = building.Behaviour as GrowHouseBehaviourController;
        _planterController = behaviour.Planters.FirstOrDefault();

        // A missing planter, an empty planter or a different strain name each skip the pause or
        // resume.
        if (_planterController != null && _planterController.CurrentPlant != null && _planterController.CurrentPlant.Strain.StrainName == StrainKey)
        {
            if (Pause)
            {
                _planterController.CurrentPlant.Pause();
            }
            else
            {
                _planterController.CurrentPlant.Resume();
            }
        }
        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
