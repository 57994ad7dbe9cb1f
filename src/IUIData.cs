/// <summary>
/// A marker interface with no members, used for UI data types.
/// </summary>
public interface IUIData
{
}
