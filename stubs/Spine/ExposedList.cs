// Stand-in for the Spine runtime (spine-csharp 2.x): the list with a public item array; Items always holds exactly Count items.
using System;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];

        public int Count
        {
            get { return Items.Length; }
        }

        public void Add(T item)
        {
            Array.Resize(ref Items, Items.Length + 1);
            Items[Items.Length - 1] = item;
        }

        public void Clear(bool clearArray = true)
        {
            Items = new T[0];
        }

        public T Find(Predicate<T> match)
        {
            return Array.Find(Items, match);
        }
    }
}
