/*
 * An observable read-only collection that can also enumerate its values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;

public interface IReadonlySlotCollection<out T> : IObservableReadonlyCollection<T>
{
    IEnumerable<T> EnumerateValues();
}
