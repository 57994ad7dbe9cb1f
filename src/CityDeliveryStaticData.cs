using System.Collections.Generic;

/// <summary>
/// Delivery durations in seconds. Each list is indexed by the performer's stat (intelligence for
/// grow houses, strength for storage and conveyors), the last entry serving higher stats; with no
/// performer (stat -1) or no list, the default duration applies.
/// </summary>
public class CityDeliveryStaticData
{
    public float DefaultGrowhouseDeliveryDuration = 10f;
    public List<float> GrowhouseDeliveryDurations = new List<float>();

    public float DefaultStorageDeliveryDuration = 10f;
    public List<float> StorageDeliveryDurations = new List<float>();

    public float DefaultConveyorDeliveryDuration = 10f;
    public List<float> ConveyorDeliveryDurations = new List<float>();

    public float GetGrowhouseDeliveryDuration(int intelligence)
    {
        return GetDuration(GrowhouseDeliveryDurations, DefaultGrowhouseDeliveryDuration, intelligence);
    }

    public float GetStorageDeliveryDuration(int strength)
    {
        return GetDuration(StorageDeliveryDurations, DefaultStorageDeliveryDuration, strength);
    }

    public float GetConveyorDeliveryDuration(int strength)
    {
        return GetDuration(ConveyorDeliveryDurations, DefaultConveyorDeliveryDuration, strength);
    }

    private static float GetDuration(List<float> durations, float defaultDuration, int stat)
    {
        if (stat < 0 || durations == null || durations.Count == 0)
        {
            return defaultDuration;
        }

        return durations[stat < durations.Count ? stat : durations.Count - 1];
    }
}
