/*
 * Turns each SoftCurrencyUpdatedMessage from the bus into an EarnSoftCurrencyParameter carrying
 * the message's Count, and passes it to Fire.
 */
using UnityEngine;

namespace QuestsSystem
{
	public class EarnSoftCurrencyProcessor : BaseEventsProcessor<SoftCurrencyUpdatedMessage, EarnSoftCurrencyParameter>
	{
		protected override void Handle(object sender, SoftCurrencyUpdatedMessage message)
		{
			var par = new EarnSoftCurrencyParameter(message.Count);

			Fire(par);
		}
	}
}
