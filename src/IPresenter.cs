/// <summary>
/// A view that is linked to its model by GameObject.InitPresenters.
/// </summary>
public interface IPresenter
{
    /// <summary>
    /// Presenters with a higher priority are linked first.
    /// </summary>
    int LinkPriority { get; }

    void Init(object target);
}
