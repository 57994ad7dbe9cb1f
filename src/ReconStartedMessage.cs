/// <summary>
/// Has no base class and no state, so an instance carries meaning only through its type.
/// </summary>
public class ReconStartedMessage
{
    public ReconStartedMessage()
    {
    }
}
