/// <summary>
/// A selection flag; the generic form re-declares IsSelected with the owner type T.
/// </summary>
public interface ISelectable
{
    IReadOnlyProperty<bool> IsSelected { get; }

    void Select(bool value);
}

public interface ISelectable<T> : ISelectable
{
    new IReadOnlyProperty<bool, T> IsSelected { get; }
}
