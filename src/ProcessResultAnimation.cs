/*
 * Base for pooled result animations shown at a world position. A subclass's Show calls
 * SetState(Idle), which activates the object, listens for city look changes and moves to Move
 * after _idleTime. Subclasses start their flight in StateMove and finish through
 * OnMoveAnimationEnd, where Reset returns the object to the pool before OnCompleted runs.
 */
using UnityEngine;
using System.Collections;
using PlantsModels;

public abstract class ProcessResultAnimation : MonoBehaviour
{
    public enum eState
    {
        None,
        Idle,
        Move,
    }

    [SerializeField]
    protected RectTransform _canvasRect;

    [SerializeField]
    protected RectTransform _rectTransform;

    [SerializeField]
    protected float _idleTime = 1f;

    [SerializeField]
    protected float _animationTime = 1f;

    [SerializeField]
    protected float _pingPongTime = 0.5f;
    
    protected eProcessResultAnimationType _type;
    protected eState _state = eState.None;

    protected Vector3 _worldPosition;
    protected int _value;

    protected abstract eProcessResultAnimationType GetAnimationType();

    protected virtual void Awake()
    {
        _type = GetAnimationType();

        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        if (_canvasRect == null)
        {
            _canvasRect = CanvasFinder.GetMainCanvas().GetComponent<RectTransform>();
        }
    }

    protected virtual void Reset()
    {
        // Stops any pending WaitAndSwitchState so a pooled instance cannot switch state after
        // being put away. It also drops the city look handler added in StateIdle.
        StopAllCoroutines();

        Game.Controller.City.Look.Changed -= CityLook_Changed;

        LeanTween.cancel(gameObject);
        gameObject.SetActive(false);

        if (MonoSingleton<ObjectPoolManager>.Exists)
        {
            ObjectPoolManager.PutObject(gameObject);
        }
    }

    protected virtual void SetState(eState newState)
    {
        _state = newState;

        switch (_state)
        {
            case eState.Idle:
                StateIdle();
                break;
            case eState.Move:
                StateMove();
                break;
        }
    }
    protected virtual void StateIdle()
    {
        Game.Controller.City.Look.Changed += CityLook_Changed;
        
        // Activation must come before StartCoroutine, since Unity cannot start a coroutine on an
        // inactive object.
        gameObject.SetActive(true);

        StartCoroutine(WaitAndSwitchState(_idleTime, eState.Move));
    }

    protected virtual void StateMove()
    {
        // Switches to None after another _idleTime, which runs neither state handler; the end of
        // the move comes from the subclass's tween.
        StartCoroutine(WaitAndSwitchState(_idleTime, eState.None));
    }

    protected virtual void OnMoveAnimationEnd()
    {
        Reset();
        OnCompleted();
    }

    protected abstract void OnCompleted();

    #region Private

    private void CityLook_Changed()
    {
        OnMoveAnimationEnd();
    }

    /// <summary>
    /// Pausing the app, like a city look change, ends the animation at once, so OnCompleted still
    /// runs.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            OnMoveAnimationEnd();
        }
    }

    private IEnumerator WaitAndSwitchState(float waitTime, eState newState)
    {
        yield return new WaitForSeconds(waitTime);

        SetState(newState);
    }

    #endregion
}
