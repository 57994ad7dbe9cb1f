/// <summary>
/// A marker interface with no members.
/// </summary>
public interface IUIToggleCommandReceiver
{
}
