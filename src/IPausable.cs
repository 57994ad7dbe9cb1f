/// <summary>
/// Can be paused and resumed.
/// </summary>
public interface IPausable
{
    void Pause();
    void Resume();
}
