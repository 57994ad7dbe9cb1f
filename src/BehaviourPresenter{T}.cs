/// <summary>
/// A component presenter of one model type.
/// </summary>
public abstract class BehaviourPresenter<T> : BehaviourPresenter, IPresenter<T>
{
    protected override void InitRaw(object obj)
    {
        Init((T)obj);
    }

    public abstract void Init(T controller);
}
