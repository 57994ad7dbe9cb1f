/// <summary>
/// Three result animation kinds, numbered 0 to 2 in the listed order.
/// </summary>
public enum eProcessResultAnimationType
{
    Money,
    SpendMoney,
    Strain
}
