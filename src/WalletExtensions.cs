/*
 * Wraps wallet purchase checks so that each failure posts a SoftCurrencyNotEnoughNotification with
 * the wallet as sender.
 */
using System.Collections;
using PurchaseSystem;

public static class WalletExtensions
{
	public static bool BuyAndHandleErrors(this IWallet wallet, IPricePurchasable product, int count = 1)
	{
		if (wallet.Buy(product, count))
			return true;
		
		// Any false result from Buy is reported as insufficient soft currency.
		SendInsuficientSoftCurrencyNotification(wallet);
		
		return false;
	}
	
	public static bool IsCanBuyWithHandleErrors(this IWallet wallet, IPricePurchasable product, int count = 1)
	{
		// This only checks and spends nothing; e.g. price 50 and count 3 need at least 150.
		if (wallet.Currency.Value >= product.Price * count)
			return true;
		
		SendInsuficientSoftCurrencyNotification(wallet);
		
		return false;
	}
	
	private static void SendInsuficientSoftCurrencyNotification(IWallet wallet)
	{
		var data = new Hashtable
		{
			{ "PurchaseFailedReasonKey", GameConstants.Purchase.PurchaseFailedReason.InsuficientSoftCurrency }
		};

		var notification = new NotificationScripts.Notification(wallet, data);
		
		NotificationScripts.NotificationCenter.Instance.PostNotification("SoftCurrencyNotEnoughNotification", notification);
	}
}
