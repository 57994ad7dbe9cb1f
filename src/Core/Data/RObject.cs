/*
 * Resource holding any object, with key and value set at construction.
 */
namespace Core.Data
{
    public class RObject : Resource<object>
    {
        public RObject(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }

    
}
