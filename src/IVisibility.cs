/// <summary>
/// An identified object with a settable visibility flag.
/// </summary>
public interface IVisibility : IHasIdentifier
{
    bool IsVisible { get; set; }
}
