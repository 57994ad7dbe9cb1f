/*
 * Banner showing a single text message. Its auto-hide timeout is copied from the controller in
 * UpdateContent, which runs at the start of each Show, so the value applies to that showing. The
 * close button goes through Controller.Hide rather than hiding the view directly.
 */
using Banners;
using UnityEngine;

public class InfoBannerPresenter : BaseBannerPresenter<InfoBannerController>
{
    public UILabelPresenter Message;
    public UIButtonPresenter BtnClosePresenter;

    protected override void UpdateContent()
    {
        Message.SetText(Controller.Message);
        ShowTimeout = Controller.ShowTimeout;
    }

    protected void Awake()
    {
        BtnClosePresenter.Command().Clicked += OnBtnCloseClicked;
    }

    protected void OnDestroy()
    {
        if (BtnClosePresenter)
        {
            BtnClosePresenter.Command().Clicked -= OnBtnCloseClicked;
        }
    }

    private void OnBtnCloseClicked(ViewPresenter button)
    {
        Controller.Hide(null);
    }
}
