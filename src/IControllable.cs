/// <summary>
/// Exposes the controller behind an object, typed only as object.
/// </summary>
public interface IControllable
{
    object Controller { get; }
}
