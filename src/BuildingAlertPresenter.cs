/*
 * Animates one alert icon made of several sprites. Init sets the sort order and scale and makes
 * the icon transparent. Show activates the object and fades alpha from 0 to 1, and Hide fades it
 * to 0 and then deactivates the object. The _isActive flag turns repeated Show or Hide calls into
 * no-ops, and each call first cancels running coroutines and tweens, so an interrupted hide cannot
 * switch the object off later.
 */
using System.Collections;

using UnityEngine;

public class BuildingAlertPresenter: MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] _sprites;

    private float _tweenTime;
    private GameConstants.BuildingAlerts.AlertType _alertType;
    private Collider _touchTarget;
    private readonly Vector3 _localScale = new Vector3(5,5,1);
    private bool _isActive;

    public GameConstants.BuildingAlerts.AlertType AlertType
    {
        get { return _alertType; }
    }

    public Collider TouchTarget
    {
        get { return _touchTarget; }
    }

    public bool IsActive
    {
        get { return _isActive; }
    }

    public void Init(float tweenTime, GameConstants.BuildingAlerts.AlertType alertType)
    {
        _tweenTime = tweenTime;
        _alertType = alertType;

        int priority = GameConstants.BuildingAlerts.AlertPriority[_alertType];
        for (int i = 0; i < _sprites.Length; i++)
            _sprites[i].sortingOrder = priority+1;
        
        _touchTarget = gameObject.GetComponent<Collider>();
        transform.localScale = _localScale;
        // _isActive starts false, so this Hide returns at once; the next line makes the sprites
        // transparent and leaves the object's active state as it was.
        Hide();
        OnAlphaChanged(0);
    }

    public void Show(bool shouldPlaySound = true)
    {
        if (_isActive)
            return;

        _isActive = true;
        gameObject.SetActive(true);

        // Stopping a pending hide coroutine here keeps it from deactivating the object after it
        // has been shown again.
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        StartCoroutine(ShowAnimationAsync(shouldPlaySound));
    }

    public void Hide()
    {
        if (!_isActive)
            return;

        _isActive = false;
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        StartCoroutine(HideAnimationAsync());
    }

    private void PlaySound()
    {
        switch (_alertType)
        {
            case GameConstants.BuildingAlerts.AlertType.Deliver:
            case GameConstants.BuildingAlerts.AlertType.GrowingAutomated:
            case GameConstants.BuildingAlerts.AlertType.TradingAutomated:
                break;
        }
    }

    private IEnumerator ShowAnimationAsync(bool shouldPlaySound = true)
    {
        LeanTween.value(gameObject, OnAlphaChanged, 0,1, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_tweenTime);
        if (shouldPlaySound)
            PlaySound();
    }

    private IEnumerator HideAnimationAsync()
    {
        LeanTween.value(gameObject, OnAlphaChanged, 1, 0, _tweenTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_tweenTime);
        gameObject.SetActive(false);
    }

    private void OnAlphaChanged(float alpha)
    {
        for (int i = 0; i < _sprites.Length; i++)
        {
            // SpriteRenderer.color returns a copy, so the colour is changed and then written back.
            var color = _sprites[i].color;
            color.a = alpha;
            _sprites[i].color = color;
        }
    }
}
