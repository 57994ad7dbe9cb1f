public enum LocationStates
{
    Map,
    City,
    Exterrior,
    Interrior
}
