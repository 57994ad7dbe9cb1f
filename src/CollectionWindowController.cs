/*
 * Wraps the collection window presenter. The constructor already builds the hidden view and keeps
 * its typed presenter, so Init only has to initialize it. Every tab property and Open method
 * forwards straight to that presenter.
 */
using System;
using static GameConstants.UI.CollectionWindow;

public class CollectionWindowController : BaseWindowController
{
    private CollectionWindowPresenter _wPresenter;

    public CollectionWindowController(WindowsPriority priority) : base(priority)
    {
        _type = WindowType.CollectionWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();
        _wPresenter = _presenter as CollectionWindowPresenter;
    }

    /// <summary>
    /// Each of these three properties hands out the Property the presenter holds, so the current
    /// tab, collection tab and shop tab are read from the presenter itself.
    /// </summary>
    public Property<TabType> CurrentTab
    {
        get { return _wPresenter.CurrentTab; }
    }

    public Property<CollectionTabType> CurrentCollectionTab
    {
        get { return _wPresenter.CurrentCollectionTab; }
    }

    public Property<ShopTabType> CurrentShopTab
    {
        get { return _wPresenter.CurrentShopTab; }
    }

    public override void Init()
    {
        _wPresenter.Init();
    }

    public void OpenShopTab(ShopTabType tabType = ShopTabType.Seeds)
    {
        _wPresenter.OpenShopTab(tabType);
    }

    public void OpenDeadDropTab()
    {
        _wPresenter.OpenDeadDropTab();
    }

    public void OpenCollectionTab(CollectionTabType tabType = CollectionTabType.Specials)
    {
        _wPresenter.OpenCollectionTab(tabType);
    }

    public CollectionWindowPresenter GetPresenter()
    {
        return _wPresenter;
    }
}
