using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;

/// <summary>
/// A building's behaviour as its building drives it: made from a BuildingBehaviourState, it gives
/// its alert sources and, per staff slot group, the working places that staff of that slot serve.
/// </summary>
public interface IBuildingBehaviourController : IBuildingBehaviour, IController<BuildingBehaviourState, IBuildingController>
{
    IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders { get; }

    IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group);
}
