public interface ILockableObject
{
    IReadOnlyProperty<bool> IsLocked { get; }
}

/// <summary>
/// Unlocked by a value of T, such as the user's level.
/// </summary>
public interface ILockableObject<T> : ILockableObject
{
    void TryUnlock(T value);
}
