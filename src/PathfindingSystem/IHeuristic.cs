using PathfindingSystem.Hierarchical;

namespace PathfindingSystem
{
    /// <summary>
    /// Estimated cost of reaching the goal from a node.
    /// </summary>
    public interface IHeuristic
    {
        int Estimate(Node toNode);
    }
}
