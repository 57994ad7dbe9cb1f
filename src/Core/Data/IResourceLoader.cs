/*
 * Reports loading progress and completion, and exposes the loaded resource.
 */
namespace Core.Data
{
    public interface IResourceLoader
    {
        bool IsDone();

        float Progress { get; }

        Resource TheResource { get; }
    }
}
