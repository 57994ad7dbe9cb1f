/*
 * Base for a notification widget whose subclass supplies the show and hide coroutines. Show and
 * Hide each stop the tracked routine, run the new one through the manager and pass a callback that
 * runs when it ends. Running reports whether a routine is tracked.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class HUDNotificationControl : MonoBehaviour
{
    private readonly HUDNotificationsController.CoroutineManager _coroutine;

    public bool Running { get { return _coroutine.Running; } }

    protected HUDNotificationControl()
    {
        _coroutine = new HUDNotificationsController.CoroutineManager(this);
    }

    public void Show(UIData data, Action onFinishShowCallback)
    {
        _coroutine.StopRunningRoutine();
        _coroutine.StartRoutine(StartShow(data), onFinishShowCallback);
    }

    public void Hide(Action onFinishHideCallback)
    {
        _coroutine.StopRunningRoutine();
        _coroutine.StartRoutine(StartHide(), onFinishHideCallback);
    }

    protected abstract IEnumerator StartShow(UIData data);

    protected abstract IEnumerator StartHide();
}
