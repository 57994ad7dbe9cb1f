/// <summary>
/// Something that holds a Demand object.
/// </summary>
public interface IDemandUser
{
    Demand Demand { get; }
}
