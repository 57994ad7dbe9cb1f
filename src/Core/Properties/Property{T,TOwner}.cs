/*
 * Property that also raises SChanged with its owner, after the base ValueChanged and Changed
 * events.
 */
using System;

public class Property<T, TOwner> : Property<T>, IReadOnlyProperty<T, TOwner>
{
    private readonly TOwner _owner;

    /// <summary>
    /// This constructor starts the value at default(T).
    /// </summary>
    public Property(TOwner owner)
    {
        _owner = owner;
    }

    public Property(TOwner owner, T value) : base(value)
    {
        _owner = owner;
    }

    public event Action<TOwner> SChanged;

    protected override void OnChanged()
    {
        base.OnChanged();
        if (SChanged != null)
        {
            SChanged(_owner);
        }
    }
}
