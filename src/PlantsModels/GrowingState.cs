/*
 * Three growing states: growing, pausing, or fully grown.
 */
namespace PlantsModels
{
    public enum GrowingState
    {
        Growing,
        Pausing,
        HasGrown
    }
}
