/*
 * Pulses a panel whenever the wallet currency changes. Each change scales the root up to the end
 * factor and back to the start factor, then restores the scale captured at Init and raises the end
 * event. Init must run before any change arrives, because it both subscribes and records the
 * default scale.
 */
using System;
using System.Collections;
using UnityEngine;

public class CurrencyPanelPresenter : UIDataViewPresenter
{
    [SerializeField]
    private RectTransform _rootRectTransform;

    private Vector3 _starDefaultScale;

    [SerializeField]
    private float _scaleSpeed = 3f;

    [SerializeField]
    private float _scaleCoefStart = 1f;

    [SerializeField]
    private float _scaleCoefEnd = 1.2f;

    public event Action OnAnimationEndEvent;
    
    public override void Init()
    {
        base.Init();

        AddNotificationObservers();

        _starDefaultScale = _rootRectTransform.localScale;
    }

    public void StartScaleAnimation()
    {
        // Restarting drops any pulse in progress, and the tween cancel below makes the new pulse
        // start from the current scale.
        StopAllCoroutines();
        StartCoroutine(AnimationCoroutine());
    }

    private IEnumerator AnimationCoroutine()
    {
        // Each half of the pulse lasts 1 / speed seconds, so with speed 3 the full pulse takes
        // about 0.67 seconds.
        float _tweenTime = 1f / _scaleSpeed;

        Vector3 scaleStart = _starDefaultScale * _scaleCoefStart;
        Vector3 scaleEnd = _starDefaultScale * _scaleCoefEnd;

        LeanTween.cancel(_rootRectTransform.gameObject);
        LeanTween.scale(_rootRectTransform.gameObject, scaleEnd, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_tweenTime);

        LeanTween.scale(_rootRectTransform.gameObject, scaleStart, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_tweenTime);

        _rootRectTransform.localScale = _starDefaultScale;

        if (OnAnimationEndEvent != null)
            OnAnimationEndEvent();
    }

    private void AddNotificationObservers()
    {
        Game.Controller.User.Wallet.Currency.Changed += StartScaleAnimation;
    }

    private void RemoveNotificationObservers()
    {
        Game.Controller.User.Wallet.Currency.Changed -= StartScaleAnimation;
    }

    private void OnDestroy()
    {
        if (Game.Controller != null)
        {
            RemoveNotificationObservers();
        }
    }
}
