/*
 * A covariant read-only indexed list that also raises collection-change notifications.
 */
using System.Collections.Generic.Extensions;
using System.Collections.Specialized;

namespace System.Collections.ObjectModel.Extensions
{
    public interface IObservableReadonlyCollection<out T> : IReadonlyList<T>, INotifyCollectionChanged
    {
    }
}
