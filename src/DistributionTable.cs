/*
 * Picks a slot index at random, with each slot's chance proportional to its float weight. Hit maps
 * a value in [0, 1) onto the running sum of the weights of the slots that CanDoHit accepts.
 * Derived classes narrow the choice by overriding CanDoHit and learn about each pick through
 * OnHitSucceed. Every failure yields -1.
 */
using System;
using System.Collections.Generic;
using Core.Serialization;
using UnityEngine;

[SerializeObject]
public class DistributionTable
{
    /// <summary>
    /// Each entry is one slot's weight, and its list index is the slot index that Hit returns.
    /// </summary>
    [SerializeProperty]
    protected List<float> Distribution = new List<float>();

    private readonly System.Random _random = new System.Random();

    /// <summary>
    /// Virtual so derived tables can report fewer usable slots; HasAvailableSlots treats zero as
    /// empty.
    /// </summary>
    public virtual int SlotsCount
    {
        get { return Distribution.Count; }
    }

    /// <summary>
    /// An out-of-range index leaves the list unchanged and returns false. A valid index gets the
    /// weight stored as given.
    /// </summary>
    public bool UpdateSlot(int index, float weight)
    {
        if (index < 0 || index >= Distribution.Count)
        {
            return false;
        }

        Distribution[index] = weight;
        return true;
    }

    /// <summary>
    /// Returns the new slot's index, which is always the last position.
    /// </summary>
    public virtual int AddSlot(float weight)
    {
        Distribution.Add(weight);
        return Distribution.Count - 1;
    }

    public virtual bool RemoveSlot(int index)
    {
        if (index < 0 || index >= Distribution.Count)
        {
            return false;
        }

        Distribution.RemoveAt(index);
        return true;
    }

    public virtual void Clear()
    {
        Distribution.Clear();
    }

    /// <summary>
    /// True when at least one slot passes CanDoHit. A SlotsCount of zero returns false before any
    /// slot is checked.
    /// </summary>
    public bool HasAvailableSlots()
    {
        if (SlotsCount == 0)
        {
            return false;
        }

        for (int i = 0; i < Distribution.Count; i++)
        {
            if (CanDoHit(i))
            {
                return true;
            }
        }

        return false;
    }

    public int Hit()
    {
        // Next(0, 10000) yields 0 to 9999, so the value lies in [0, 0.9999] in steps of 0.0001 and
        // never reaches 1.
        float rndValue01 = _random.Next(0, 10000) / 10000f;
        return Hit(rndValue01);
    }

    /// <summary>
    /// With weights [1, 3] and a hitValue01 of 0.5, the sum is 4 and the target is 2. Slot 0 covers
    /// [0, 1) and slot 1 covers [1, 4), so slot 1 is returned.
    /// </summary>
    public int Hit(float hitValue01)
    {
        if (HasAvailableSlots() == false)
        {
            return ThrowError("Distribution has no available slots (SlotsCount = 0).");
        }

        // Only the weights of slots that pass CanDoHit are summed, so skipped slots take no share
        // of the range.
        float sumWeight = GetSumWeight();
        if (sumWeight <= 0)
        {
            return ThrowError("Distribution sum is not positive value.");
        }
        float actualHitValue = sumWeight * hitValue01;
        float lowTreshold = 0;
        // Stays true only if the loop skipped every slot through CanDoHit.
        bool anySuccess = true;
        for (int i = 0; i < Distribution.Count; i++)
        {
            if (CanDoHit(i) == false)
            {
                continue;
            }

            anySuccess = false;

            // Each accepted slot owns the half-open span [lowTreshold, hightTreshold).
            float hightTreshold = lowTreshold + Distribution[i];
            if (actualHitValue < hightTreshold)
            {
                OnHitSucceed(i);
                return i;
            }

            lowTreshold = hightTreshold;
        }

        if (anySuccess)
        {
            return ThrowError("During Hit all slots were ignored due to logic in derived class (" + GetType() + ").");
        }

        // this can be because of precision errors
        int retVal = Distribution.Count - 1;
        // Reached when the target is not below the final threshold; for example, a hitValue01 of 1
        // makes the target equal the sum. The last index is then reported to OnHitSucceed like any
        // other pick.
        OnHitSucceed(retVal);
        return retVal;
    }

    protected float GetSumWeight()
    {
        float sumWeight = 0;

        for (int i = 0; i < Distribution.Count; i++)
        {
            if (CanDoHit(i) == false)
            {
                continue;
            }

            sumWeight += Distribution[i];
        }

        return sumWeight;
    }

    /// <summary>
    /// The default accepts every slot. Overrides exclude slots from both the weight sum and the
    /// scan.
    /// </summary>
    protected virtual bool CanDoHit(int index)
    {
        return true;
    }

    protected virtual void OnHitSucceed(int index)
    {
        
    }

    /// <summary>
    /// Assigns the list reference, so both tables then read and modify the same weights.
    /// </summary>
    protected static void CopyDistribution(DistributionTable original, DistributionTable target)
    {
        target.Distribution = original.Distribution;
    }

    /// <summary>
    /// Returns -1, the index that Hit reports for every failure case.
    /// </summary>
    protected int ThrowError(string message)
    {
        return -1;
    }
}
