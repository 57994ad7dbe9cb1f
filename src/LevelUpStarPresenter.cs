/*
 * Pulses a star with LeanTween: it grows and shrinks a set number of times, snaps back to its
 * original scale, then raises OnAnimationEndEvent.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelUpStarPresenter : UIDataViewPresenter
{

    [SerializeField]
    private RectTransform _starRectTransform;
    private Vector3 _starDefaultScale;

    [SerializeField]
    private int _scalesCount = 1;
    [SerializeField]
    private float _scaleSpeed = 3;
    [SerializeField]
    private float _scaleCoefStart = 1;
    [SerializeField]
    private float _scaleCoefEnd = 1.2f;

    public override void Init()
    {
        base.Init();

        // Init must run before StartAnimation, because every run scales relative to this captured
        // scale. An interrupted run's leftover scale never becomes the new base.
        _starDefaultScale = _starRectTransform.localScale;
    }

    public event Action OnAnimationEndEvent;

    public void StartAnimation()
    {
        // Stopping the previous coroutine keeps two pulse loops from overlapping when the
        // animation restarts.
        StopAllCoroutines();
        StartCoroutine(AnimationCoroutine());
    }

    private IEnumerator AnimationCoroutine()
    {
        // Each half-pulse lasts 1/_scaleSpeed seconds. With the default speed of 3, that is about
        // 0.33 s, so one grow-and-shrink takes about 0.67 s.
        float _tweenTime = 1 / _scaleSpeed;
        var scaleStart = _starDefaultScale * _scaleCoefStart;
        var scaleEnd = _starDefaultScale * _scaleCoefEnd;

        // Removes tweens left on the star by an interrupted run, so they don't fight the new ones.
        LeanTween.cancel(_starRectTransform.gameObject);

        for (int i = 0; i < _scalesCount; i++)
        {
            LeanTween.scale(_starRectTransform.gameObject, scaleEnd, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(_tweenTime);
            LeanTween.scale(_starRectTransform.gameObject, scaleStart, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(_tweenTime);
        }

        // Restores the captured scale even when _scaleCoefStart is not 1.
        _starRectTransform.localScale = _starDefaultScale;

        if (OnAnimationEndEvent != null)
        {
            OnAnimationEndEvent();
        }
    }
}
