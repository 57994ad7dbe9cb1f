/*
 * Spreads picks evenly across slots by counting hits per slot. After each pick, if any slot trails
 * the highest count, only the trailing slots stay eligible; once all counts are equal, every slot
 * is open again. With three slots, picking 0 leaves 1 and 2 eligible, picking 2 then leaves only
 * 1, and picking 1 levels the counts at one each. Weights still decide the order of picks within
 * each round.
 */
using System.Collections.Generic;

public class UniformDistributionTable<TData> : DistributionTable<TData>
{
    /// <summary>
    /// Hit count per slot index, sized to match the weight list by EnsureHitMap.
    /// </summary>
    private List<int> _hitsCount;

    /// <summary>
    /// The highest hit count after the last pick. While the threshold is on, slots that have
    /// reached this count are excluded.
    /// </summary>
    private int _tresholdCount = 0;
    private bool _tresholdEnabled = false;

    public void ResetHitsMap()
    {
        _tresholdCount = 0;
        _tresholdEnabled = false;

        if (_hitsCount == null)
        {
            return;
        }

        _hitsCount.Clear();
    }

    public override void Clear()
    {
        base.Clear();
        ResetHitsMap();
    }

    protected override bool CanDoHit(int index)
    {
        if (base.CanDoHit(index) == false)
        {
            return false;
        }

        // Sizes the count list before it is indexed, since no pick may have happened yet.
        EnsureHitMap();

        if (_tresholdEnabled == false)
        {
            return true;
        }

        return _hitsCount[index] < _tresholdCount;
    }

    protected override void OnHitSucceed(int index)
    {
        base.OnHitSucceed(index);

        EnsureHitMap();

        _hitsCount[index]++;

        int maxCount = 0;
        bool tresholdEnabled = false;

        // The first pass finds the highest count, and the second checks whether any slot is below
        // it.
        for (int i = 0; i < _hitsCount.Count; i++)
        {
            int count = _hitsCount[i];
            if (count >= maxCount)
            {
                maxCount = count;
            }
        }

        for (int i = 0; i < _hitsCount.Count; i++)
        {
            if (_hitsCount[i] < maxCount)
            {
                tresholdEnabled = true;
                break;
            }
        }

        _tresholdEnabled = tresholdEnabled;
        _tresholdCount = maxCount;
    }

    /// <summary>
    /// Rebuilds the counts as zeros whenever the slot count changes, so adding or removing a slot
    /// discards all recorded hits.
    /// </summary>
    private void EnsureHitMap()
    {
        if (Distribution == null)
        {
            return;
        }

        if (_hitsCount == null)
        {
            _hitsCount = new List<int>(Distribution.Count);
        }
        else if (_hitsCount.Count == Distribution.Count)
        {
            return;
        }

        _hitsCount.Clear();
        for (int i = 0; i < Distribution.Count; i++)
        {
            _hitsCount.Add(0);
        }
    }
}
