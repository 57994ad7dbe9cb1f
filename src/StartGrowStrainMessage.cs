/*
 * Message carrying the name of a strain to start growing.
 */
using Core.Messaging;

public class StartGrowStrainMessage : MessageBase
{
    public StartGrowStrainMessage(string strainName)
    {
        StrainName = strainName;
    }

    public string StrainName { get; private set; }
}
