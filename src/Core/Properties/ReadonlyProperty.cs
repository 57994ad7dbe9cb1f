/*
 * Holds a value whose changes go through Change, which compares with IsEquals and raises
 * ValueChanged then Changed through OnChanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Subscribers are notified when the value changes, and also for an equal value when the set is
/// broadcast.
/// </summary>
public abstract class ReadonlyProperty<T> : IReadOnlyProperty<T>
{
    private T _value;

    protected ReadonlyProperty(T value)
    {
        _value = value;
    }

    public event Action<T> ValueChanged;

    public event Action Changed;

    public T Value
    {
        get { return _value; }
    }

    protected bool Change(T value, bool broadcast)
    {
        // An equal value is not stored, yet with broadcast OnChanged still runs and false is
        // returned.
        bool changed = !IsEquals(value);
        if (changed)
        {
            _value = value;
        }
        if (changed || broadcast)
        {
            OnChanged();
        }
        return changed;
    }

    protected virtual bool IsEquals(T another)
    {
        return EqualityComparer<T>.Default.Equals(_value, another);
    }

    protected virtual void OnChanged()
    {
        if (ValueChanged != null)
        {
            ValueChanged(_value);
        }
        if (Changed != null)
        {
            Changed();
        }
    }

    /// <summary>
    /// Converting a null property reference throws NullReferenceException, since the operator reads
    /// the field directly.
    /// </summary>
    public static implicit operator T(ReadonlyProperty<T> property)
    {
        return property._value;
    }

    public override string ToString()
    {
        // A null value prints as the text null.
        return _value == null ? "null" : _value.ToString();
    }
}
