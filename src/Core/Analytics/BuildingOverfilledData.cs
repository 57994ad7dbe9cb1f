/*
 * Holds the time an overfill began, zero by default, plus string key-value parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Analytics
{
    public class BuildingOverfilledData
    {
        public TimeSpan StartOverfillTime = TimeSpan.FromSeconds(0);

        public Dictionary<string, string> Prameters = new Dictionary<string, string>();
    }
}
