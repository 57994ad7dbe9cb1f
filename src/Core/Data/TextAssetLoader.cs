/*
 * Decodes downloaded or cached bytes as UTF-8 into an RString under the resource key; a failed or
 * stalled download completes without a resource.
 */
using System.Text;

using Core.Data.Model;

namespace Core.Data
{
    public class TextAssetLoader : WebDataLoader
    {
        public TextAssetLoader(ResourceData data) : base(data)
        {
        }

        public override bool IsDone()
        {
            bool done = base.IsDone();
            if (done)
            {
                if (_data != null)
                {
                    string content = Encoding.UTF8.GetString(_data);
                    TheResource = new RString(_resourceData.Key, content);
                }
               
                return true;
            }

            return false;
        }
    }
}
