/// <summary>
/// The part of a building that does its work (grow, sell, store...), seen from outside.
/// </summary>
public interface IBuildingBehaviour
{
    IBuildingController Building { get; }
}
