/*
 * Lets each slot be picked at most once until ResetHitsMap. A flag per slot marks it as used,
 * CanDoHit rejects flagged slots, and SlotsCount reports only the slots still unused. When that
 * count reaches zero, HasAvailableSlots fails, so Hit returns -1 and DataHit returns
 * default(TData).
 */
using System.Collections.Generic;
using Core.Serialization;

public class UniqueHitsDistributionTable<TData> : DistributionTable<TData>
{
    [SerializeIgnore]
    private List<bool> _hitMap;

    [SerializeIgnore]
    private int _availableCount = 0;

    /// <summary>
    /// Counts unused slots rather than all slots. EnsureHitMap resets it to the full count whenever
    /// the map is rebuilt.
    /// </summary>
    public override int SlotsCount
    {
        get
        {
            EnsureHitMap();
            return _availableCount;
        }
    }

    /// <summary>
    /// Emptying the list makes the next EnsureHitMap see a size mismatch and rebuild it with every
    /// slot unused.
    /// </summary>
    public void ResetHitsMap()
    {
        if (_hitMap == null)
        {
            return;
        }

        _hitMap.Clear();
    }

    public override void Clear()
    {
        base.Clear();
        ResetHitsMap();
        _availableCount = 0;
    }

    protected override bool CanDoHit(int index)
    {
        if (base.CanDoHit(index) == false)
        {
            return false;
        }

        EnsureHitMap();

        return _hitMap[index] == false;
    }

    protected override void OnHitSucceed(int index)
    {
        EnsureHitMap();

        _hitMap[index] = true;
        // Decremented on each pick so that SlotsCount tracks the slots not yet drawn.
        _availableCount--;
    }

    private void EnsureHitMap()
    {
        if (Distribution == null)
        {
            return;
        }

        if (_hitMap == null)
        {
            _hitMap = new List<bool>(Distribution.Count);
        }
        else if (_hitMap.Count == Distribution.Count)
        {
            return;
        }

        _hitMap.Clear();
        for (int i = 0; i < Distribution.Count; i++)
        {
            _hitMap.Add(false);
        }

        _availableCount = _hitMap.Count;
    }

    /// <summary>
    /// The new table shares the original's weight and value lists rather than copying them. It
    /// keeps its own hit flags and starts with no ConditionCheckCallback, so it draws unique picks
    /// from the source table's slots.
    /// </summary>
    public static UniqueHitsDistributionTable<TData> CreateRefTable(DistributionTable<TData> original)
    {
        var newTable = new UniqueHitsDistributionTable<TData>();
        CopyDistribution(original, newTable);
        CopyValues(original, newTable);
        return newTable;
    }
}
