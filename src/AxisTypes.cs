/// <summary>
/// The three spatial axes, named X, Y and Z.
/// </summary>
public enum AxisTypes
{
    X,
    Y,
    Z
}
