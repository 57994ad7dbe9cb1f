/// <summary>
/// Outcome of a trade: None ends it without posting a trade message.
/// </summary>
public enum TradeResults
{
    None,
    Success,
    Fail
}
