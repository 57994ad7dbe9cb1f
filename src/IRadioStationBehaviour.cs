/// <summary>
/// A radio station building behaviour with no members of its own.
/// </summary>
public interface IRadioStationBehaviour : IBuildingBehaviour
{
}
