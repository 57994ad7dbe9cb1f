/// <summary>
/// Pairs a recon event with a long Time and an int RealTime, and Create fills all three.
/// </summary>
public class ReconEventEntry
{
    public long Time;
    public ReconEvent Event;
    public int RealTime;

    public static ReconEventEntry Create(ReconEvent e, long time, int realTime)
    {
        return new ReconEventEntry { Event = e, Time = time, RealTime = realTime };
    }
}
