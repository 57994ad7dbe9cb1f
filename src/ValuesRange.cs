/*
 * Inclusive integer range from Min to Max. The constructor throws ArgumentException when min
 * exceeds max.
 */
using System;
using Core.Serialization;
using UnityEngine;

public class ValuesRange
{
    public readonly int Min;
    public readonly int Max;

    public ValuesRange(int min, int max)
    {
        if (min > max)
        {
            throw new ArgumentException();
        }

        this.Min = min;
        this.Max = max;
    }

    [SerializeIgnore]
    public int Length
    {
        // Counts both ends, so [3, 7] has length 5.
        get { return this.Max - this.Min + 1; }
    }

    public int Clamp(int value)
    {
        if (value < this.Min)
        {
            value = this.Min;
        }
        else if (value > this.Max)
        {
            value = this.Max;
        }
        return value;
    }

    /// <summary>
    /// Clamps the value, then divides its offset by Length, so results lie in [0, (Length - 1) /
    /// Length]. For [0, 4], Normalize(4) is 0.8 and any value below 0 gives 0.
    /// </summary>
    public float Normalize(int value)
    {
        float offset = this.Clamp(value) - this.Min;
        float length = this.Length;
        return offset / length;
    }

    public override string ToString()
    {
        return string.Format("Range: [{0}, {1}]", this.Min, this.Max);
    }
}
