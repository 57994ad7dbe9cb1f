/// <summary>
/// Anything whose content can be given as a Harvest.
/// </summary>
public interface IHarvestHolder
{
    Harvest AsHarvest();
}
