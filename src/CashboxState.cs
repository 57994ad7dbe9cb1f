/// <summary>
/// Per-cashbox queue settings; CreateEmpty returns a new instance with the field defaults
/// unchanged.
/// </summary>
public class CashboxState
{
    public int QueueSize = 4;
    public float MinQueueMovementTiomeout = 0.4f;
    public float MaxQueueMovementTiomeout = 1f;

    public static CashboxState CreateEmpty()
    {
        var result = new CashboxState();
        return result;
    }
}
