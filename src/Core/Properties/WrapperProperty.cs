using System;

/// <summary>
/// Shows another property's value and changes without giving access to its Set.
/// </summary>
public class WrapperProperty<T> : IReadOnlyProperty<T>
{
    private readonly IReadOnlyProperty<T> _source;

    public WrapperProperty(IReadOnlyProperty<T> source)
    {
        _source = source;
    }

    public T Value
    {
        get { return _source.Value; }
    }

    public event Action<T> ValueChanged
    {
        add { _source.ValueChanged += value; }
        remove { _source.ValueChanged -= value; }
    }

    public event Action Changed
    {
        add { _source.Changed += value; }
        remove { _source.Changed -= value; }
    }
}
