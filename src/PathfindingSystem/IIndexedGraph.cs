using PathfindingSystem.Hierarchical;

namespace PathfindingSystem
{
    /// <summary>
    /// A graph whose nodes are held in order and reached by index.
    /// </summary>
    public interface IIndexedGraph : ISimpleGraph
    {
        Node this[int index] { get; }

        int IndexOf(Node node);

        bool ContainsNode(Node node);
    }
}
