/*
 * String resource; TextAssetLoader wraps decoded download text in one.
 */
namespace Core.Data
{
    public class RString : Resource<string>
    {
        public RString(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
