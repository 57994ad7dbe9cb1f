/// <summary>
/// Mutable record of one recon event: type, info text, item id, item type and amount. ToString
/// shows only the type and the info.
/// </summary>
public sealed class ReconEvent
{
    public ReconEventTypes Type;
    public string Info;
    public string ItemId;
    public FindingItemTypes ItemType;
    public int Amount;

    public ReconEvent()
    {
    }

    public ReconEvent(ReconEventTypes type)
    {
        Type = type;
    }

    public override string ToString()
    {
        return string.Format("[ReconEvent] {0} - {1}", Type.ToString(), Info);
    }
}
