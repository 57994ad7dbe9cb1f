namespace PathfindingSystem.DataStructures
{
    /// <summary>
    /// A read-only sequence reached by index.
    /// </summary>
    public interface IIndexable<T>
    {
        int Count { get; }

        T this[int index] { get; }
    }
}
