/*
 * Derives a building type's footfall, suspicion and price from modifier tables in
 * BuildingsStatsData, looked up by the type's zone, type and size.
 */
using System;
using Content.Building;

public class BuildingsPropertiesCalculator
{
    private readonly BuildingType _type;
    private readonly BuildingsStatsData _statsData;

    public BuildingsPropertiesCalculator(BuildingType type, BuildingsStatsData statsData)
    {
        _type = type;
        _statsData = statsData;
    }

    /// <summary>
    /// Adds the zone modifier to the type modifier times one plus the size modifier, then rounds
    /// half away from zero; e.g. 2 + 3 × (0.5 + 1) = 6.5 rounds to 7.
    /// </summary>
    public float CalculateFootfall()
    {
        var result = _statsData.Footfall.ZoneModifier[_type.Zone] + 
                     _statsData.Footfall.TypeModifier[_type.Type] *
                     (_statsData.Footfall.SizeModifier[_type.Size] + 1f);

        return (float)Math.Round(result, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Same form as footfall, but the size modifier scales the type modifier directly, without the
    /// +1.
    /// </summary>
    public float CalculateSuspicion()
    {
        var result = _statsData.Suspicion.ZoneModifier[_type.Zone] +
                     _statsData.Suspicion.TypeModifier[_type.Type] *
                     _statsData.Suspicion.SizeModifier[_type.Size];
        return (float)Math.Round(result, MidpointRounding.AwayFromZero);
    }
    
    public int CalculatePrice()
    {
        return _statsData.Price.SizeModifier[_type.Size];
    }
}
