/*
 * Turns each grow strain message into a parameter of its strain and amount, and fires it.
 */
namespace QuestsSystem
{
	public class GrowStrainsProcessor : BaseEventsProcessor<GrowStrainMessage, GrowQuestParameter>
	{
		protected override void Handle(object sender, GrowStrainMessage message)
		{
			Fire(new GrowQuestParameter(message.StrainName, message.Amount));
		}
	}
}
