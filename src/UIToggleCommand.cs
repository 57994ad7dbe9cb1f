/// <summary>
/// Holds a toggle presenter's handlers. OnToggled passes the new selection to Toggled and Cancel
/// runs Undo, and each is skipped when unset.
/// </summary>
public class UIToggleCommand
{
    public delegate void OnToggledHandler(bool isSelected);

    public delegate void UndoHandler();

    public OnToggledHandler Toggled;
    public UndoHandler Undo;

    public virtual void OnToggled(bool isSelected)
    {
        if (Toggled != null)
            Toggled(isSelected);
    }

    public virtual void Cancel() 
    {
        if (Undo != null)
            Undo();     
    }
}
