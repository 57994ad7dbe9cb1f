using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;

/// <summary>
/// Behaviour of a building that does no work of its own: no alerts and no working places.
/// </summary>
public class BuildingDefaultBehaviourController : IBuildingBehaviourController
{
    private readonly ObservableCollection<IAlertEventsProvider> _alertProviders = new ObservableCollection<IAlertEventsProvider>();

    public IBuildingController Building { get; private set; }

    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders
    {
        get { return _alertProviders; }
    }

    public void Init(BuildingBehaviourState state, IBuildingController building)
    {
        Building = building;
    }

    public void DeInit()
    {
    }

    public BuildingBehaviourState GetState()
    {
        return new DefaultBehaviourState();
    }

    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        return new IWorkingPlace[0];
    }
}
