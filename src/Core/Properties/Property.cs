public class Property<T> : ReadonlyProperty<T>
{
    public Property() : base(default(T))
    {
    }

    public Property(T value) : base(value)
    {
    }

    /// <summary>
    /// Returns false, and notifies nobody, when the value is already equal.
    /// </summary>
    public bool Set(T value, bool broadcast = true)
    {
        return Change(value, broadcast);
    }
}
