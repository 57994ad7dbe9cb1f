using UnityEngine;

namespace Gameplay.Infrastructure.Warehouse.Data
{
    public class ConveyorEvent
    {
        /// <summary>
        /// Empty is 0, so a new ConveyorEvent has Type Empty.
        /// </summary>
        public enum ConveyorEventType
        {
            Empty = 0,
            Grown,
        }

        public ConveyorEventType Type;
    }
}
