using PlantsModels;

/// <summary>
/// Holds goods that can be sold to customers.
/// </summary>
public interface IGoodsOwnerComponent
{
    bool HasGoods();

    bool HasGoods(PlantStrain demand);

    Goods GetGoods(PlantStrain demand);

    bool CanSaleGoods(SaleContext saleContext, float additionalChanceOfSuccess = 0);

    int SaleGoods(SaleContext saleContext);
}
