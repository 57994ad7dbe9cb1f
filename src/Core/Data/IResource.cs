/*
 * A keyed value that can be read and replaced as an object.
 */
namespace Core.Data
{
    public interface IResource
    {
        string Key { get; }

        object GetValue();

        void SetValue(object value);
    }
}
