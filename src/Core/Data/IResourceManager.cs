/*
 * A dynamic context that also registers and removes resources by key.
 */
namespace Core.Data
{
    public interface IResourceManager : IDynamicContext
    {
        int ManifestVersion { get; }

        void Register(Resource resource);

        void UnRegister(string key);
    }
}
