namespace PathfindingSystem.DataStuctures
{
    /// <summary>
    /// Which end of a priority queue comes out first: the smallest or the largest priority.
    /// </summary>
    public enum QueueType
    {
        Min,
        Max
    }
}
