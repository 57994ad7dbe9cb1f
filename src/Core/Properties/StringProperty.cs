/// <summary>
/// String property starting null; Set compares strings with ordinal equality.
/// </summary>
public class StringProperty : Property<string>
{
}
