/// <summary>
/// A teardown hook that every IController variant extends, so each controller has DeInit.
/// </summary>
public interface IDeInitializable
{
    void DeInit();
}
