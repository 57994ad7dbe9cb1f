/*
 * Saved state of one weed container; CreateDefault gives capacity 10, load 0, an empty plant type,
 * and a null Id and delivery token.
 */
using DeliverySystem;

public class WeedContainerState
{
    public string Id;
    public string PlantType;
    public int Capacity;
    public int Load;
    public HarvestDeliveryTokenState DeliveryToken;

    public static WeedContainerState CreateDefault()
    {
        return new WeedContainerState
        {
	        PlantType = string.Empty,
            Capacity = 10
        };
    }
}
