/*
 * Product selling window controller. The constructor only fixes the window type, and Init creates
 * and hides the view. Each UpdateProductInfo overload installs the show/hide callback before
 * loading either goods or a plant strain into the presenter.
 */
using System;
using PlantsModels;

public class ProductSellingWindowController : BaseWindowController
{
    private ProductSellingWindowPresenter _productSellingWindowPresenter;

    public ProductSellingWindowController (WindowsPriority priority) : base (priority)
    {
        // Set here rather than in Init, so Type is ready when Init creates the view.
        _type = WindowType.ProductSellingWindow;
    }

    public override void Init ()
    {
        _presenter = CreateWindowView (_canvas, Type);
        _presenter.Hide ();
        _productSellingWindowPresenter = (ProductSellingWindowPresenter)_presenter;
    }

    public void UpdateProductInfo (Action<bool> windowStateChanged, Goods goods)
    {
        _productSellingWindowPresenter.SetupShowHideCallback (windowStateChanged);
        _productSellingWindowPresenter.UpdateProductInfo (goods);
    }

    public void UpdateProductInfo (Action<bool> windowStateChanged, PlantStrain plantStrain)
    {
        _productSellingWindowPresenter.SetupShowHideCallback (windowStateChanged);
        _productSellingWindowPresenter.UpdateProductInfo (plantStrain);
    }
}
