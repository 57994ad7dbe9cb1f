using Core.Messaging;

/// <summary>
/// Posted when a harvest has been stored in the jars.
/// </summary>
public class GrowStrainMessage : MessageBase
{
    public GrowStrainMessage(string strainName, int amount)
    {
        StrainName = strainName;
        Amount = amount;
    }

    public string StrainName { get; private set; }
    public int Amount { get; private set; }
}
