using System;
using System.Collections.Generic;
using PlantsModels;
using UnityEngine;

/// <summary>
/// The stock of a building, one Goods per strain, kept from the harvests added and recounted
/// from the building's containers. The product panel it opens reports its visibility through
/// OnPanelVisibilityChangedEvent.
/// </summary>
public class BuildingGoodsHolder
{
    public enum GoodsDirection
    {
        Next,
        Previous
    }

    private readonly List<Goods> _goods = new List<Goods>();

    public event Func<GoodsDirection, PlantStrain> OnGoodsInfoChangedEvent;

    public event Action<bool> OnPanelVisibilityChangedEvent;

    public void AddGoods(Harvest harvest)
    {
        if (harvest.Empty)
        {
            return;
        }

        var goods = GetOrCreateGoods(harvest.PlantStrain);
        goods.SetCount(goods.Count + harvest.Amount);
    }

    /// <summary>
    /// Recounts every strain from the holders; strains no holder has drop to zero.
    /// </summary>
    public void UpdateGoodsInfo(IEnumerable<IHarvestHolder> holders)
    {
        var counts = new Dictionary<string, Harvest>();
        foreach (var holder in holders)
        {
            var harvest = holder.AsHarvest();
            if (harvest.Empty)
            {
                continue;
            }

            Harvest total;
            if (counts.TryGetValue(harvest.PlantStrain.StrainName, out total))
            {
                harvest.AddAmount(total.Amount);
            }
            counts[harvest.PlantStrain.StrainName] = harvest;
        }

        foreach (var goods in _goods)
        {
            Harvest total;
            counts.TryGetValue(goods.PlantStrain.StrainName, out total);
            counts.Remove(goods.PlantStrain.StrainName);
            goods.SetCount(total.Amount);
        }

        foreach (var total in counts.Values)
        {
            GetOrCreateGoods(total.PlantStrain).SetCount(total.Amount);
        }
    }

    public bool HasGoods()
    {
        return _goods.Exists(g => g.Count > 0);
    }

    public bool HasGoods(PlantStrain strain)
    {
        return GetGoods(strain) != null;
    }

    /// <summary>
    /// Null when the strain is out of stock.
    /// </summary>
    public Goods GetGoods(PlantStrain strain)
    {
        return _goods.Find(g => g.Count > 0 && IsSameStrain(g.PlantStrain, strain));
    }

    public IEnumerable<Goods> GetGoods()
    {
        return _goods.FindAll(g => g.Count > 0);
    }

    /// <summary>
    /// The demanded strain must be in stock; the sale then succeeds with the strain's Successful
    /// (out of 10) plus the additional chance.
    /// </summary>
    public bool CanSaleGoods(SaleContext saleContext, float additionalChanceOfSuccess = 0)
    {
        var strain = saleContext.Customer.Demand.Strain;
        if (!HasGoods(strain))
        {
            return false;
        }

        return UnityEngine.Random.value < strain.Successful / 10f + additionalChanceOfSuccess;
    }

    /// <summary>
    /// Takes the demanded quantity, or what is left of it, and returns the amount taken.
    /// </summary>
    public int SaleGoods(SaleContext saleContext)
    {
        var goods = GetGoods(saleContext.Customer.Demand.Strain);
        if (goods == null)
        {
            return 0;
        }

        var amount = Mathf.Min(saleContext.Customer.Demand.Quantity, goods.Count);
        goods.SetCount(goods.Count - amount);
        return amount;
    }

    public void ShowProductSalesPanel(PlantStrain strain)
    {
        if (strain == null)
        {
            return;
        }

        var pool = MonoSingleton<WindowsPool>.Instance;
        var window = pool.GetWindowControllerByType(WindowType.ProductSellingWindow) as ProductSellingWindowController;
        if (window == null)
        {
            window = new ProductSellingWindowController(WindowsPriority.MiddlePriority);
            window.Init();
        }

        var goods = GetGoods(strain);
        if (goods != null)
        {
            window.UpdateProductInfo(RaisePanelVisibilityChanged, goods);
        }
        else
        {
            window.UpdateProductInfo(RaisePanelVisibilityChanged, strain);
        }

        pool.ShowWindow(window);
        pool.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
    }

    private Goods GetOrCreateGoods(PlantStrain strain)
    {
        var goods = _goods.Find(g => IsSameStrain(g.PlantStrain, strain));
        if (goods == null)
        {
            goods = new Goods(strain);
            _goods.Add(goods);
        }
        return goods;
    }

    private static bool IsSameStrain(PlantStrain a, PlantStrain b)
    {
        return a != null && b != null && a.StrainName == b.StrainName;
    }

    private void RaisePanelVisibilityChanged(bool isVisible)
    {
        if (OnPanelVisibilityChangedEvent != null)
        {
            OnPanelVisibilityChangedEvent(isVisible);
        }
    }
}
