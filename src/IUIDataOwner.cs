/// <summary>
/// Returns the UIData for a given window type.
/// </summary>
public interface IUIDataOwner
{
    UIData GetDataForUI(WindowType type);
}
