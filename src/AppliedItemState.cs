/*
 * Serializable record of an applied item's name and start time.
 */
using System;

using UnityEngine;

[Serializable]
public class AppliedItemState
{
    public string ItemName;
    public DateTime StartTime;

    public override string ToString()
    {
        return "AIS: " + ItemName;
    }
}
