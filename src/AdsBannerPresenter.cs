/*
 * Ad banner that shows a title, a description and a remote image fetched through AdsBannerManager.
 * Each UpdateContent hides the image behind a placeholder and an activity indicator, then requests
 * the image. The manager's success event reveals it. The banner closes by itself after three
 * seconds. A tap, swipe, double tap or pinch on the scene also closes it, unless the touch hit UI
 * or an object with an InteractiveComponent. The close button hides it and opens the controller's
 * reference URL.
 */
using InputSystem;
using UnityEngine;
using UnityEngine.UI;
using Banners;

public class AdsBannerPresenter : BaseBannerPresenter<AdsBannerController>
{
    public RawImage RawImage;
    public UILabelPresenter Message;
    public UILabelPresenter Title;
    public UIButtonPresenter BtnClosePresenter;
    public ActivityIndicator Indicator;
    public Image TempImage;
    private AdsBannerManager _bannerManager;

    protected void Awake()
    {
        _bannerManager = AdsBannerManager.Instance;
        // Above the 0.5 threshold in BaseBannerPresenter, so auto-hide fires three seconds after
        // the show animation ends.
        ShowTimeout = 3;
        _bannerManager.OnBannerLoadSuccess += OnImageLoaded;
        _bannerManager.OnBannerLoadFailed += OnImageLoadFailed;

        InputManager.Instance.OnSimpleTap += OnTap;
        InputManager.Instance.OnSwipeStart += OnTap;
        InputManager.Instance.OnDoubleTap += OnTap;
        InputManager.Instance.OnPinch += OnTap;

        BtnClosePresenter.Command().Clicked += OnBtnCloseClicked;
    }

    protected void OnDestroy()
    {
        if (BtnClosePresenter)
        {
            BtnClosePresenter.Command().Clicked -= OnBtnCloseClicked;
        }

        // Without the manager, the event handlers were never attached to it, so there is nothing
        // further to detach.
        if (!_bannerManager)
        {
            return;
        }

        _bannerManager.OnBannerLoadSuccess -= OnImageLoaded;
        _bannerManager.OnBannerLoadFailed -= OnImageLoadFailed;
        if (!InputManager.Exists)
        {
            return;
        }
        InputManager.Instance.OnSimpleTap -= OnTap;
        InputManager.Instance.OnSwipeStart -= OnTap;
        InputManager.Instance.OnDoubleTap -= OnTap;
        InputManager.Instance.OnPinch -= OnTap;
    }

    protected override void UpdateContent()
    {
        Title.SetText(Controller.Title);
        Message.SetText(Controller.Description);

        // The placeholder and indicator stay up until OnImageLoaded; a failure only logs, so they
        // remain.
        SetImageVisible(false);
        AdsBannerManager.LoadImage(Controller.ImageUrl, Controller.ExpDate);
    }

    private void SetImageVisible(bool visible)
    {
        RawImage.enabled = visible;
        TempImage.gameObject.SetActive(!visible);

        if (visible) Indicator.Hide();
        else Indicator.Show();
    }

    /// <summary>
    /// The URL is not compared with Controller.ImageUrl, so any successful manager load replaces
    /// the texture.
    /// </summary>
    private void OnImageLoaded(string url, Texture2D tex)
    {
        RawImage.texture = tex;
        SetImageVisible(true);
    }

    private void OnImageLoadFailed(string imgURL, string error)
    {
        Debug.LogWarning("OnBannerLoadFaild imgURL: " + imgURL + "; Error: " + error);
    }

    private void OnBtnCloseClicked(ViewPresenter button)
    {
        Hide();
        Application.OpenURL(Controller.RefUrl);
    }

    private void OnTap(Gesture gesture)
    {
        // Touches on UI, and any gesture while the banner is not shown, are ignored.
        if (gesture.UITouch || !Shown)
        {
            return;
        }

        // Taps on interactive scene objects leave the banner open so the object can handle them.
        if (gesture != null && gesture.Target != null)
        {
            InteractiveComponent interactiveObject = gesture.Target.GetComponent<InteractiveComponent>();
            if (interactiveObject != null)
            {
                return;
            }
        }

        Hide();
    }
}
