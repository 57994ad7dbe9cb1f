using System;

/// <summary>
/// SChanged passes the owner, so one handler can serve the properties of many owners.
/// </summary>
public interface IReadOnlyProperty<T, TOwner> : IReadOnlyProperty<T>
{
    event Action<TOwner> SChanged;
}
