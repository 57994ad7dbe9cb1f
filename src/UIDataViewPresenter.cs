/*
 * A view presenter that reruns OnUpdateState only when SetChanged has marked it or when forced. It
 * starts marked, so the first UpdateState always runs.
 */
using System;
using UnityEngine;

[Serializable]
public class UIDataViewPresenter : ViewPresenter
{
    private bool _changed = true;

    public virtual void Init()
    {
    }

    public void UpdateState(bool force = false)
    {
        if (!_changed && !force)
        {
            return;
        }
        
        OnUpdateState();
        _changed = false;
    }

    protected virtual void OnUpdateState()
    {
    }

    protected void SetChanged()
    {
        _changed = true;
    }
}
