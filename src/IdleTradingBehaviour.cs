/// <summary>
/// The trade of a cashbox without a seller: slower, and with no staff bonus.
/// </summary>
public class IdleTradingBehaviour : AutoTradingBehaviour
{
    private const float IdleTradeTime = 15f;

    public IdleTradingBehaviour(TradeController trade, SaleContext sale) : base(trade, sale)
    {
    }

    protected override float Duration
    {
        get { return IdleTradeTime; }
    }

    protected override float ChanceBonus
    {
        get { return 0f; }
    }
}
