/*
 * Why a purchase failed: unloaded store, missing item or too little soft currency.
 */
namespace GameConstants
{
    public static class Purchase
    {
        public enum PurchaseFailedReason
        {
            None,
            StoreNotLoaded,
            ItemNotFound,
            InsuficientSoftCurrency
        }
    }
}
