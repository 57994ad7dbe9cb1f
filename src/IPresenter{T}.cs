/// <summary>
/// The typed form of IPresenter, which also takes its controller as T directly.
/// </summary>
public interface IPresenter<T> : IPresenter
{
    void Init(T controller);
}
