/// <summary>
/// Declares no named values, so its only values are cast integers, zero by default.
/// </summary>
public enum ColliderType
{
}
