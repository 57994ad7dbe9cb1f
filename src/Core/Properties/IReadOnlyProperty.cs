/*
 * Read access to a value, with events that carry either the new value or nothing.
 */
using System;

public interface IReadOnlyProperty<T>
{
    T Value { get; }

    event Action<T> ValueChanged;

    event Action Changed;
}
