/*
 * Binds a banner to its typed controller. Init stores the controller, registers this presenter
 * with it and then calls the OnInit hook. The untyped IPresenter.Init uses as, so a target of
 * another type becomes null.
 */
using UnityEngine;

public abstract class BaseBannerPresenter<TController> : BaseBannerPresenter, IPresenter<TController>
                                                         where TController : Banners.BaseBannerController
{
    protected BaseBannerPresenter() 
    {
    }

    void IPresenter.Init(object target)
    {
        Init(target as TController);
    }

    int IPresenter.LinkPriority
    {
        get { return 0; }
    }

    protected TController Controller { get; private set; }

    public void Init(TController controller)
    {
        Controller = controller;
        Controller.SetPresenter(this);
        OnInit();
    }

    protected virtual void OnInit()
    {
    }
}
