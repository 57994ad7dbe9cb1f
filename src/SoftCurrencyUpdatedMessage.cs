using Core.Messaging;

/// <summary>
/// Count is the change of the balance: positive when earned, negative when spent.
/// </summary>
public class SoftCurrencyUpdatedMessage : MessageBase
{
    public SoftCurrencyUpdatedMessage(int count)
    {
        Count = count;
    }

    public int Count { get; private set; }
}
