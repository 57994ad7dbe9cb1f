/*
 * Slides a banner between HidePosition and ShowPosition by animating AnimatedTransform. Shown
 * flips at the start of each animation, and _targetShowState records which direction is still
 * running. Show refreshes content through UpdateContent before animating. When the show finishes,
 * an auto-hide timer can start on the same coroutine manager. Hide animates out and then snaps
 * fully hidden through HideImmediately, which also deactivates the view.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class BaseBannerPresenter : ViewPresenter, Banners.IBannerPresenter
{
    public Vector2 ShowPosition;
    public Vector2 HidePosition;

    public float AnimationDuration = 0.6f;
    public float ShowTimeout = 10;
    public RectTransform AnimatedTransform;
    public event Action ShowCompleted;
    public event Action HideCompleted;
    public bool Shown { get; private set; }

    protected bool _isAutoHideEnabled = true;
    private readonly HUDNotificationsController.CoroutineManager _coroutine;
    /// <summary>
    /// Null when no show or hide animation is pending; true or false while one is moving toward
    /// shown or hidden.
    /// </summary>
    private bool? _targetShowState;

    protected BaseBannerPresenter()
    {
        _coroutine = new HUDNotificationsController.CoroutineManager(this);
    }

    public override void Show()
    {
        // Content is refreshed even when the banner is already shown or showing, so a repeated
        // Show updates the text without replaying the animation.
        UpdateContent();
        if (Shown || (_coroutine.Running && _targetShowState == true))
        {
            return;
        }
        base.Show();
        Shown = true;
        _targetShowState = true;

        _coroutine.StopRunningRoutine();
        // Starting from the current position makes a show that interrupts a hide reverse smoothly
        // rather than jump.
        _coroutine.StartRoutine(Animate(AnimatedTransform.anchoredPosition, ShowPosition), OnShowCompleted);
    }

    public void HideImmediately()
    {
        Shown = false;
        _coroutine.StopRunningRoutine();
        AnimatedTransform.anchoredPosition = HidePosition;
        base.Hide();
    }

    public override void Hide()
    {
        if (!Shown || (_coroutine.Running && _targetShowState == false))
        {
            return;
        }

        Shown = false;
        _targetShowState = false;

        _coroutine.StopRunningRoutine();
        _coroutine.StartRoutine(Animate(AnimatedTransform.anchoredPosition, HidePosition), OnHideCompleted);
    }

    private void OnShowCompleted()
    {
        _targetShowState = null;
        ShowCompleted?.Invoke();

        // For example, ShowTimeout 3 hides the banner three seconds after it settles; 0.5 or less
        // disables auto-hide.
        if (ShowTimeout > 0.5f && _isAutoHideEnabled)
        {
            _coroutine.StartRoutine(AutoHide(), null);
        }
    }

    private void OnHideCompleted()
    {
        _targetShowState = null;
        // Snaps to HidePosition and deactivates the view before listeners hear HideCompleted.
        HideImmediately();
        HideCompleted?.Invoke();
    }

    private IEnumerator Animate(Vector2 from, Vector2 to)
    {
        var timeAnimation = AnimationDuration;
        while (timeAnimation > 0)
        {
            // Progress is elapsed over duration: with duration 0.6 and 0.3 left, the fraction is
            // 0.5, the midpoint. The final assignment guarantees the exact target despite frame
            // steps.
            AnimatedTransform.anchoredPosition = Vector2.Lerp(from, to, (AnimationDuration - timeAnimation)/ AnimationDuration);
            yield return null;
            timeAnimation -= Time.deltaTime;
        }
        AnimatedTransform.anchoredPosition = to;
    }

    private IEnumerator AutoHide()
    {
        yield return new WaitForSeconds(ShowTimeout);
        Hide();
    }

    protected virtual void UpdateContent()
    {
    }

    /// <summary>
    /// Instantiates under the main canvas without keeping world position. The result is null if the
    /// prefab lacks a TBanner component.
    /// </summary>
    public static TBanner Create<TBanner>(GameObject prefab) where TBanner : BaseBannerPresenter
    {
        var mainCanvas = CanvasFinder.GetMainCanvas();
        var lObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        lObject.transform.SetParent(mainCanvas.transform, false);
        return lObject.GetComponent<TBanner>();
    }
}
