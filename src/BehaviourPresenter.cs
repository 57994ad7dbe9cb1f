using UnityEngine;

/// <summary>
/// A component presenter that takes any target.
/// </summary>
public abstract class BehaviourPresenter : MonoBehaviour, IPresenter
{
    public virtual int LinkPriority
    {
        get { return 0; }
    }

    void IPresenter.Init(object target)
    {
        InitRaw(target);
    }

    protected abstract void InitRaw(object obj);
}
