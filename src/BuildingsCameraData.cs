/*
 * Holds orthographic camera sizes for the inside view, keyed by building size, with a separate
 * value for BuildingSize.None.
 */
using System.Collections.Generic;
using static GameConstants.BuildingConstants;

public class BuildingsCameraData
{
    public Dictionary<BuildingSize, float> InsideOrthoSize = new Dictionary<BuildingSize, float>
    {
        {BuildingSize.Small, 6.5f},
        {BuildingSize.Medium, 9.9f},
        {BuildingSize.High, 12.9f},
        {BuildingSize.None, 5.5f}
    };
}
