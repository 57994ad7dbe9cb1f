using Core.Messaging;

/// <summary>
/// Customer is who was served; Result is how the trade ended.
/// </summary>
public class ServeCustomerMessage : MessageBase
{
    public ServeCustomerMessage(IHuman customer, TradeResults result)
    {
        Customer = customer;
        Result = result;
    }

    public IHuman Customer { get; private set; }
    public TradeResults Result { get; private set; }
}
