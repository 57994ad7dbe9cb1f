/// <summary>
/// An identified object whose IsInteractive flag is writable, not just readable.
/// </summary>
public interface IInteractable : IHasIdentifier
{
    Property<bool, IInteractable> IsInteractive { get; }
}
