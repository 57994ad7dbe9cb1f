/// <summary>
/// A walker's way through the crossings.
/// </summary>
public interface ICrossRoadBehaviour
{
}
