/*
 * Carries the kind of a conveyor event in a single public field.
 */
using UnityEngine;

    public class ConveyorEvent
    {
        public enum ConveyorEventType
        {
            Empty = 0,
            Grown,
            SortTypeChanged,
        }

        /// <summary>
        /// A new event has Type Empty, since Empty is the zero value.
        /// </summary>
        public ConveyorEventType Type;
    }
