using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static data of a building's behaviour: what each building level gives. Levels[i] is level i
/// (0 = not bought); levels past the last entry use the last one.
/// </summary>
public class BuildingBehaviourType
{
    public List<LevelInfo> Levels = new List<LevelInfo>();

    public LevelInfo GetLevelInfo(int level)
    {
        if (Levels.Count == 0)
            return null;

        return Levels[Mathf.Clamp(level, 0, Levels.Count - 1)];
    }

    public class LevelInfo
    {
        public int MaxStaffCount;
    }

    public class GrowHouseLevelInfo : LevelInfo
    {
        public int PlantersCount;
    }

    public class SellHouseLevelInfo : LevelInfo
    {
        public int CashboxesCount;
    }

    public class WarehouseLevelInfo : LevelInfo
    {
        public int ConveyorsCount;
    }

    public class RadioStationLevelInfo : LevelInfo
    {
        public int RadioPanelsCount;
    }
}
