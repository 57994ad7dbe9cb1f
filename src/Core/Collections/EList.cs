/*
 * A List that also implements the game's read-only list interface, so AsReadonly hands out this
 * same instance typed without mutators.
 */
namespace System.Collections.Generic.Extensions
{
    public class EList<T> : List<T>, IReadonlyList<T>
    {
        public EList()
        {
        }

        public EList(int capacity) : base(capacity)
        {
        }

        public EList(IEnumerable<T> items) : base(items)
        {
        }

        public IReadonlyList<T> AsReadonly()
        {
            return this;
        }
    }
}
