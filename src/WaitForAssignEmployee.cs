/// <summary>
/// Waits for a building's staff collection to report a replacement and succeeds when that
/// replacement matches ActionType. OnStart subscribes to the collection's change event and leaves
/// the node running, so only the handler ends the wait.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions")]
public class WaitForAssignEmployee : Behaviour.TreeNode
{
    public enum ActionTypes
    {
        Assign   = 0,
        Remove   = 1,
        Any      = 2
    }

    public string BuildingKey;
    public string EmployeeKey;

    public ActionTypes ActionType;

    [System.NonSerialized]
    private IBuildingController _building;

    protected override void OnStart()
    {
        _building = Game.Controller.City.GetBuilding(BuildingKey);
        _building.Staff.CollectionChanged += _building_Staff_CollectionChanged;
        SetState(Behaviour.NodeState.Running);
    }

    public void _building_Staff_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {

        // Only Replace notifications count. A non-null old item counts as a removal and a non-null
        // new item as an assignment, and Any accepts either.
        if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
        {
           // Removals are checked before assignments, so a swap that has both satisfies Remove or
           // Any from the old item alone.
           foreach(IEmployee oldStaff in e.OldItems){
               if(oldStaff != null)
               {
                   if(ActionType == ActionTypes.Remove || ActionType == ActionTypes.Any)
                   {
                       SetState(Behaviour.NodeState.Succeed);
                       return;
                    }
                }
            }
            foreach(IEmployee newStaff in e.NewItems){
               if(newStaff != null)
               {
                   if(ActionType == ActionTypes.Assign || ActionType == ActionTypes.Any)
                   {
                       SetState(Behaviour.NodeState.Succeed);
                       return;
                    }
                }
            }
        }
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
