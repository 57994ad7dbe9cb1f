/// <summary>
/// Exposes an observable position property.
/// </summary>
public interface IPositionable
{
    Vector3Property Position { get; }
}
