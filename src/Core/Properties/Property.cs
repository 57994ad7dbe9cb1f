public class Property<T> : ReadonlyProperty<T>
{
    public Property() : base(default(T))
    {
    }

    public Property(T value) : base(value)
    {
    }

    /// <summary>
    /// Returns whether the value changed; an equal value notifies only when broadcast.
    /// </summary>
    public bool Set(T value, bool broadcast = false)
    {
        return Change(value, broadcast);
    }
}
