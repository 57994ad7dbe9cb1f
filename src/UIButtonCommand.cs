/// <summary>
/// Clicked is an event, so other classes can only add or remove handlers. Undo and Selected are
/// plain fields that any holder can overwrite or clear.
/// </summary>
public class UIButtonCommand
{
    public delegate void OnClickedHandler(ViewPresenter button);

    public delegate void OnSelectHandler(ViewPresenter button);

    public delegate void UndoHandler();

    public UndoHandler Undo;

    public OnSelectHandler Selected;

    public event OnClickedHandler Clicked;

    /// <summary>
    /// Called, when clicked UIButtonPresenter
    /// </summary>
    /// <param name="button">UIButtonPresenter</param>
    public virtual void OnClicked(ViewPresenter button)
    {
        // With no subscribers the click is silently dropped.
        if (Clicked != null)
            Clicked(button);
    }

    /// <summary>
    /// Revert
    /// </summary>
    public virtual void Cancel()
    {
        if (Undo != null)
            Undo();
    }
    
    /// <summary>
    /// Called, when UIButtonPresenter selected
    /// </summary>
    /// <param name="button">UIButtonPresenter</param>
    public virtual void OnSelected(ViewPresenter button)
    {
        if (Selected != null)
            Selected(button);
    }
}
