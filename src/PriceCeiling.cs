/// <summary>
/// Rounds prices up to two significant digits, so 42 stays 42, 137 becomes 140 and 1234 becomes 1300.
/// </summary>
public static class PriceCeiling
{
    public static int CeilPrice(int price)
    {
        int step = 1;
        while (price / step >= 100)
        {
            step *= 10;
        }
        return (price + step - 1) / step * step;
    }
}
