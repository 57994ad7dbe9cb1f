/*
 * Turns a tap on a billboard into a selection message and makes the billboard blink while the ad
 * banner is on screen. A tap is ignored while the billboard is blinking. Otherwise it subscribes
 * to banner show changes before it posts the message, so the banner's reply drives the blink.
 */
using Core.Messaging;
using UnityEngine;

public class BillboardInteractionController : InteractionControllerBase
{
    private InteractiveComponent _iComponent;
    [SerializeField]
    private BlinkComponent _blinkComponent;
    private bool _isActive;

    #region Overrides of InteractionControllerBase

    public override void Init(InteractiveComponent iComponent)
    {
        _iComponent = iComponent;
        // A serialized reference wins. Otherwise it reuses a blink component on the interactive
        // object, and adds one only if none is found.
        if (_blinkComponent == null) _blinkComponent = _iComponent.gameObject.GetComponent<BlinkComponent>();
        if (_blinkComponent == null) _blinkComponent = _iComponent.gameObject.AddComponent<BlinkComponent>();
    }

    public override void OnSimpleInteraction()
    {
        if(_isActive)
        {
            return;
        }
        Game.Controller.Banners.AdsBannerShownChanged += OnBannerControllBlink;
        Messaging.GlobalMessageBus.Post(this, new SelectBillboardMessage(_iComponent.gameObject.name));
    }

    /// <summary>
    /// Called with true to start blinking. Called with false to stop blinking and unsubscribe, so
    /// the next tap has to subscribe again.
    /// </summary>
    private void OnBannerControllBlink(bool isShow)
    {
        if (isShow)
        {
            _isActive = true;
            _blinkComponent.StartBlinking();
        }
        else
        {
            _isActive = false;
            _blinkComponent.StopBlinking();
            Game.Controller.Banners.AdsBannerShownChanged -= OnBannerControllBlink;
        }
    }
    #endregion
}
