/// <summary>
/// What the camera shows: the city from outside (the code calls it Map, City or Exterrior) or a building's inside.
/// </summary>
public enum LocationStates
{
    Map,
    City = Map,
    Exterrior = Map,
    Interrior
}
