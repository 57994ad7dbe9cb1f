/*
 * A UI pickup first falls along a world-space spline, and each LateUpdate projects that path onto
 * the canvas. It then bobs idly and is collected either by a click or automatically after a delay,
 * flying up and fading out. Every collection path ends in Reset followed by OnCompleted. The
 * generic subclass remembers its Pickup and makes sure completion runs only once per Show. While
 * the presenter is enabled, pause messages, reward messages and city look changes force it to
 * finish immediately.
 */
using System;
using System.Collections;
using Core.Messaging;
using UnityEngine;

public abstract class PickupPresenter<TPickup> : PickupPresenter where TPickup : Pickup
{
    protected TPickup Target { get; private set; }

    protected bool IsCompleted { get; private set; }

    /// <summary>
    /// Show starts a cycle and must come before any state change. Clearing IsCompleted lets a
    /// reused presenter complete again, and Drop calls Reset before it animates.
    /// </summary>
    public void Show(TPickup pickup, Vector3 offset)
    {
        Target = pickup;
        IsCompleted = false;
        OnShowing(offset);
        SetState(eState.Drop);
    }

    protected abstract void OnShowing(Vector3 offset);

    protected override void OnCompleted()
    {
        // Several paths reach this method: the end of the pickup tween, a pause, a reward, or a
        // city look change. The flag limits Target.Complete and the sounds to one run per Show.
        if (IsCompleted)
            return;

        IsCompleted = true;

        Target.Complete();
        _button.Hide();

        if (_type == ePickupType.Harvest || _type == ePickupType.Seed)
        {
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("InBin", false, 0);
        }

        if (_type == ePickupType.Coins)
        {
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Money", false, 0);
        }
    }
}

public abstract class PickupPresenter : MonoBehaviour, IHandleMessage<GamePauseMessage>, IHandleMessage<ApplyActiveRewardMessage>
{
    /// <summary>
    /// The normal order is Drop, then Idle, then PickUp; a click can jump to PickUp early.
    /// </summary>
    public enum eState
    {
        Drop,
        Idle,
        PickUp
    }

    [SerializeField]
    protected UIButtonPresenter _button;

    [SerializeField]
    protected RectTransform _canvasRect;

    [SerializeField]
    protected RectTransform _rectTransform;

    [SerializeField]
    protected RectTransform _btnRectTransform;

    [SerializeField]
    protected float _dropTime = 1f;

    [SerializeField]
    protected float _pickupAnimationTime = 0.5f;

    [SerializeField]
    protected float _autoPickupAfterDelay = 5f;

    protected LTSpline _splineAnimationInterpolation;

    protected ePickupType _type;

    protected eState _state;

    protected Vector3 _worldPosition;

    protected int _value;

    protected abstract ePickupType GetPickupType();

    protected abstract LTSpline GetDropPathSpline();

    protected abstract void OnCompleted();

    /// <summary>
    /// Fills unassigned references from this object, the button and the main canvas. The click
    /// handler is attached once here rather than on every enable.
    /// </summary>
    protected virtual void Awake()
    {
        _type = GetPickupType();
        if (!_rectTransform)
            _rectTransform = GetComponent<RectTransform>();
        if (!_btnRectTransform)
            _btnRectTransform = _button.GetComponent<RectTransform>();
        if (_canvasRect == null)
        _canvasRect = CanvasFinder.GetMainCanvas().GetComponent<RectTransform>();

        _button.Command().Clicked += OnClicked;
    }

    private void OnEnable()
    {
        // Messages arrive only while the object is enabled; Reset deactivates it, which
        // unsubscribes it through OnDisable.
        Messaging.GlobalMessageBus.Subscribe<GamePauseMessage>(this);
        Messaging.GlobalMessageBus.Subscribe<ApplyActiveRewardMessage>(this);
    }

    private void OnDisable()
    {
        Messaging.GlobalMessageBus.Unsubscribe<GamePauseMessage>(this);
        Messaging.GlobalMessageBus.Unsubscribe<ApplyActiveRewardMessage>(this);
    }

    protected virtual void Reset()
    {
        StopAllCoroutines();
        // Unsubscribing here keeps the += in Drop from stacking handlers when cycles repeat.
        Game.Controller.City.Look.Changed -= CityLook_Changed;

        LeanTween.cancel(_button.gameObject);
        LeanTween.cancel(gameObject);

        gameObject.SetActive(false);

        _btnRectTransform.anchoredPosition = Vector2.zero;
        // Undoes the re-parenting to the canvas done in PickUp.
        _btnRectTransform.SetParent(transform);
        // Only a finished pickup is handed back to the pool manager, and only if that singleton
        // still exists.
        if (_state == eState.PickUp)
        {
            if (MonoSingleton<ObjectPoolManager>.Exists)
            {
                ObjectPoolManager.PutObject(gameObject);
            }
        }

    }

    protected virtual void LateUpdate()
    {
        // Converts viewport coordinates (0..1) to an offset from the canvas centre. Viewport x
        // 0.75 on a canvas 1000 wide gives 1000 * 0.25 = 250.
        var normalizedPosition = (Vector2)Camera.main.WorldToViewportPoint(_worldPosition);
        var canvasSize = _canvasRect.sizeDelta;
        _rectTransform.anchoredPosition = new Vector2( canvasSize.x * (normalizedPosition.x - 0.5f), canvasSize.y * (normalizedPosition.y - 0.5f));
    }



    protected virtual void OnClicked(ViewPresenter view)
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        SetState(eState.PickUp);
    }

    protected virtual void SetState(eState newState)
    {
        _state = newState;

        switch (_state)
        {
            case eState.Drop:
                Drop();
                break;
            case eState.Idle:
                Idle();
                break;
            case eState.PickUp:
                PickUp();
                MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Collect", false, 0);
                break;
        }
    }

    protected virtual void Drop()
    {
        Reset();
        Game.Controller.City.Look.Changed += CityLook_Changed;
        gameObject.SetActive(true);
        _button.Show();

        _splineAnimationInterpolation = GetDropPathSpline();

        // The tween drives progress from 0 to 1 over _dropTime, and each update samples the spline
        // into _worldPosition. On completion it passes Idle to OnCompleteDropAnimation.
        LeanTween.value(gameObject, 0f, 1f, _dropTime).
            setOnUpdate(OnDropAnimationUpdate).
            setOnComplete(OnCompleteDropAnimation, eState.Idle).
            setEase(LeanTweenType.easeOutCirc);
    }

    protected virtual void Idle()
    {
        // The bob is 2% of canvas height and loops until PickUp or Reset cancels the button's
        // tweens.
        LeanTween.moveLocalY(_button.gameObject, _canvasRect.sizeDelta.y * 0.02f, 1f).
            setEase(LeanTweenType.easeInOutQuad).
            setLoopPingPong();

        // Switches to PickUp automatically unless a click stops the coroutine first.
        StartCoroutine(WaitAndSwitchState(_autoPickupAfterDelay, eState.PickUp));
    }

    protected virtual void PickUp()
    {
        LeanTween.cancel(_button.gameObject);

        // Once under the canvas, the button no longer follows this object's per-frame tracking
        // while it rises.
        _btnRectTransform.SetParent(_canvasRect);
        LeanTween.alpha(_btnRectTransform, 0f, 1f);
        // The button rises by 20% of canvas height over _pickupAnimationTime, while the fade
        // always takes 1 second.
        LeanTween.moveLocalY(_button.gameObject, _canvasRect.sizeDelta.y * 0.2f, _pickupAnimationTime).
            setOnUpdate(OnPickupAnimationUpdate).
            setOnComplete(OnEndPickUp);
    }

    protected virtual void OnDropAnimationUpdate(float progress)
    {
        _worldPosition = _splineAnimationInterpolation.point(progress);
    }

    protected virtual void OnCompleteDropAnimation(object newState)
    {
        SetState((eState) newState);
    }

    protected virtual void OnPickupAnimationUpdate(float progress)
    {
    }

    protected virtual void OnEndPickUp()
    {
        // Forcing PickUp makes Reset return the object to the pool even when a message arrives
        // during Drop or Idle.
        _state = eState.PickUp;
        Reset();
        OnCompleted();
    }

    private IEnumerator WaitAndSwitchState(float waitTime, eState newState)
    {
        yield return new WaitForSeconds(waitTime);
        SetState(newState);
    }

    public void Handle(object sender, GamePauseMessage message)
    {
        OnEndPickUp(); //we are not using reseting pickup stuff here, because in our case onpickup will always call reset function.
    }

    public void Handle(object sender, ApplyActiveRewardMessage message)
    {
        OnEndPickUp(); //we are not using reseting pickup stuff here, because in our case onpickup will always call reset function.
    }

    private void CityLook_Changed()
    {
        // Same ending as OnEndPickUp, triggered when the city look changes while a pickup is
        // showing.
        _state = eState.PickUp;
        Reset();
        OnCompleted();
    }


}
