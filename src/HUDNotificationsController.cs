/*
 * Shows queued notifications one at a time through a single control. An item is shown, kept on
 * screen for the set seconds and hidden, and the completion of the hide pulls the next item. This
 * controller's manager tracks only the wait between show and hide, while the control's own manager
 * tracks the show and hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDNotificationsController : MonoBehaviour
{
    [SerializeField]
    private HUDNotificationControl _control;

    [SerializeField]
    private float _showSeconds;

    private readonly CoroutineManager _coroutine;

    private readonly Queue<UIData> _queue = new Queue<UIData>();

    public HUDNotificationsController()
    {
        _coroutine = new CoroutineManager(this);
    }

    public void Enqueue(UIData data)
    {
        _queue.Enqueue(data);
        // Starts at once only if no item is shown or waiting out its show time; otherwise the item
        // waits until the current hide calls EnqueueNext.
        if (!_coroutine.Running)
        {
            EnqueueNext();
        }
    }

    public void CancelAll()
    {
        // The queue is cleared below, so the hide's EnqueueNext starts only an item enqueued
        // after this cancel.
        _control.Hide(EnqueueNext);
        _coroutine.StopRunningRoutine();
        _queue.Clear();
    }

    /// <summary>
    /// Returns without action if the control is missing, still animating or the queue is empty; the
    /// next hide completion calls this again.
    /// </summary>
    private void EnqueueNext()
    {
        if (!_control || _control.Running || _queue.Count == 0)
        {
            return;
        }

        var data = _queue.Dequeue();
        _control.Show(data, OnShowCompleted);
    }

    private void OnShowCompleted()
    {
        _coroutine.StartRoutine(WaitAndHide(), null);
    }

    private IEnumerator WaitAndHide()
    {
        yield return new WaitForSeconds(_showSeconds);
        _control.Hide(EnqueueNext);
    }

    /// <summary>
    /// Tracks one routine at a time through a wrapper that clears the tracked routine and invokes
    /// the callback after the routine ends. Running stays true from start until that point or until
    /// StopRunningRoutine.
    /// </summary>
    public class CoroutineManager
    {
        private readonly MonoBehaviour _behaviour;
        private IEnumerator _runningRoutine;

        public CoroutineManager(MonoBehaviour behaviour)
        {
            _behaviour = behaviour;
        }

        public bool Running { get { return _runningRoutine != null; } }

        public void StopRunningRoutine()
        {
            if (_runningRoutine != null)
            {
                _behaviour.StopCoroutine(_runningRoutine);
                _runningRoutine = null;
            }
        }

        public void StartRoutine(IEnumerator routine, Action onFinishCallback)
        {
            _runningRoutine = routine;
            _behaviour.StartCoroutine(CoroutineWrapper(onFinishCallback));
        }

        public IEnumerator CoroutineWrapper(Action onFinishCallback)
        {
            // Yielding the enumerator runs it as a nested coroutine, so the wrapper resumes only
            // after it ends.
            yield return _runningRoutine;
            _runningRoutine = null;

            if (onFinishCallback != null)
            {
                onFinishCallback();
            }
        }
    }
}
