using System;
using GameConstants;

/// <summary>
/// Read access to a set of buffs, with a notification when any of them changes.
/// </summary>
public interface IReadOnlyBuffs
{
    event Action Changed;

    float this[BuffTypes buffType] { get; }
}
