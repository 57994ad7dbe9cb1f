/// <summary>
/// Holds a single integer time value, RealTimeInSeconds, for the saved state.
/// </summary>
public class GameTimeState
{
    public int RealTimeInSeconds;
}
