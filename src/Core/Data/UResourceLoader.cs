/*
 * Loads a manifest entry synchronously from Resources, using its value as the path, so the loader
 * is complete as soon as it is constructed.
 */
using Core.Data.Model;

namespace Core.Data
{
    public class UResourceLoader : ResourceLoaderBase
    {
        public UResourceLoader(ResourceData data) : base(data)
        {
            TheResource = RUObject.Create(data.Key, data.Value);
            if (TheResource == null)
            {
                Logger.Error.Log("Can't load " + data.Value);
            }
        }

        public override bool IsDone()
        {
            return true;
        }
    }
}
