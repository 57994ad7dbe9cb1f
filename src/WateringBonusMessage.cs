/*
 * A message carrying one strain name, set at construction and read-only after.
 */
using Core.Messaging;

public class WateringBonusMessage : MessageBase
{
    public WateringBonusMessage(string strainName)
    {
        StrainName = strainName;
    }

    public string StrainName { get; private set; }
}
