/*
 * Describes a purchasable pack tied to a store product. BuyPack does not buy at once: it schedules
 * a purchase of the product's current alias on the director's scheduler with a delay argument of
 * 0.2, and hands the callback on unchanged.
 */
using System;
using PurchaseSystem;

namespace DeadDrop
{
    public class DeadDropPackData: IPurchasable
    {
        public int Id;
        public string DiscountInfo;
        public int ItemsCount;
        public ProductInfo Product;

        /// <summary>
        /// Reads the current alias on every access, so it follows any change of alias.
        /// </summary>
        public string ProductId => Product.CurrentAlias.Id;

        public void BuyPack(Action<PurchaseResult> OnFinishProductRequestCallback)
        {    
            MonoSingleton<Director>.Instance.Scheduler.Schedule(
                () => Game.Controller.User.Purchases.MakePurchase(Product.CurrentAlias.Id, OnFinishProductRequestCallback),
                0.2f);
        }
        
        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
