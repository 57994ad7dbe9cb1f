/// <summary>
/// Whether a fill is shown by scaling or by moving.
/// </summary>
public enum FillType
{
    Scale,
    Move
}
