/// <summary>
/// Builds a demand context, a strain and a quantity, from a demand.
/// </summary>
public interface IDemandContextFactory
{
    IDemandContext CreateDemandContext(IDemand demand);
}
