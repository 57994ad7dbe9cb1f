/*
 * Message carrying a seed and a count, both fixed at construction.
 */
using Core.Messaging;
using PlantsModels;

public class SeedsBuyMessage : MessageBase
{
    public SeedsBuyMessage(PlantSeed seed, int count)
    {
        Seed = seed;
        Count = count;
    }

    public PlantSeed Seed { get; private set; }
    public int Count { get; private set; }
}
