/// <summary>
/// A dead-drop case: its cards and whether it has been bought.
/// </summary>
public interface IDeadDropSuitCase
{
    DeadDrop.Models.DeadDropCard[] Cards { get; }

    bool Purchased { get; }
}
