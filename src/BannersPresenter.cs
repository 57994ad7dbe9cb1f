/*
 * Wires the ads, news and info banners to their controllers and hides them all when a window
 * opens. Each banner uses its serialized instance if one is set; otherwise it is instantiated from
 * its prefab under the main canvas. Each one is then bound to its controller and hidden without
 * animation. Opening any window whose type is not in the ignore list asks the controller to hide
 * every banner.
 */
using Banners;
using System;
using System.Linq;
using UnityEngine;

public class BannersPresenter : MonoBehaviour
{
    private BannersController _controller;
    [SerializeField] private GameObject _adsBannerPrefab;
    [SerializeField] private GameObject _infoBannerPrefab;
    [SerializeField] private GameObject _newsBannerPrefab;

    [SerializeField] private AdsBannerPresenter _adsBanner;
    [SerializeField] private InfoBannerPresenter _infoBanner;
    [SerializeField] private NewsBannerPresenter _newsBanner;
    [SerializeField] private WindowType[] _ignoredWindowTypes;

    public void Init(IBannersController controller)
    {
        // A direct cast, so an IBannersController of another class throws InvalidCastException
        // here.
        _controller = (BannersController) controller;
        Init(_adsBannerPrefab, ref _adsBanner, _controller.AdsBanner);
        Init(_newsBannerPrefab, ref _newsBanner, _controller.NewsBanner);
        Init(_infoBannerPrefab, ref _infoBanner, _controller.InfoBanner);
        WindowsPool.Instance.CurrentWindow.ValueChanged += OnWindowOpened;
    }

    private void OnDestroy()
    {
        if (WindowsPool.Exists)
        {
            WindowsPool.Instance.CurrentWindow.ValueChanged -= OnWindowOpened;
        }
    }

    private void OnWindowOpened(BaseWindowController obj)
    {
        // A null window, such as when the current window is cleared, hides nothing.
        if (obj != null && !_ignoredWindowTypes.Contains(obj.Type))
        {
            _controller.HideAll();
        }
    }

    /// <summary>
    /// When there is neither an instance nor a prefab, the field stays empty and that controller is
    /// never given a presenter.
    /// </summary>
    private static void Init<TBanner, TController>(GameObject prefab, ref TBanner instance, TController controller) 
                                                   where TBanner : BaseBannerPresenter, IPresenter<TController>
    {
        if (!instance && prefab)
        {
            instance = BaseBannerPresenter.Create<TBanner>(prefab);
        }

        if (instance)
        {
            instance.Init(controller);
            instance.HideImmediately();
        }
    }
}
