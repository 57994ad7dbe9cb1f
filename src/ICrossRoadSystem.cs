/// <summary>
/// The crossings of a walking network.
/// </summary>
public interface ICrossRoadSystem
{
}
