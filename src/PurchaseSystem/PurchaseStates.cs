/*
 * Outcome of a purchase: success, failure or cancellation.
 */
namespace PurchaseSystem
{
    public enum PurchaseStates
    {
        Success,
        Failed,
        Canceled
    }
}
