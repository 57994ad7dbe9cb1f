/*
 * Lists the alert kinds a building can raise and ranks each of them in a fixed table, where a
 * higher number means a more pressing alert. Automated variants rank below their manual ones, with
 * Water at 4 against WaterAutomated at 1, while Growing and GrowingAutomated share 0. Water at 4
 * outranks NoStock at 2.
 */
using System.Collections.Generic;

namespace GameConstants
{
    public static class BuildingAlerts
    {
        /// <summary>
        /// All fifteen values have an entry in AlertPriority, so a new value needs one too: a
        /// Dictionary indexer lookup on a missing key throws KeyNotFoundException.
        /// </summary>
        public enum AlertType
        {
            Water,
            WaterAutomated,
            Plant,
            Harvest,
            HarvestAutomated,
            Growing,
            GrowingAutomated,
            Deliver,
            Delivering,
            DeliveringAutomated,
            NoRoutes,
            NoSeller,
            NoStock,
            Trading,
            TradingAutomated
        }

        /// <summary>
        /// Alerts that ask the player to act draw over the ones that only report progress.
        /// </summary>
        public static readonly Dictionary<AlertType, int> AlertPriority = new Dictionary<AlertType, int>
        {
            {AlertType.Growing, 0},
            {AlertType.GrowingAutomated, 0},
            {AlertType.Trading, 0},
            {AlertType.TradingAutomated, 0},
            {AlertType.Delivering, 0},
            {AlertType.DeliveringAutomated, 0},
            {AlertType.WaterAutomated, 1},
            {AlertType.HarvestAutomated, 1},
            {AlertType.NoRoutes, 2},
            {AlertType.NoSeller, 2},
            {AlertType.NoStock, 2},
            {AlertType.Deliver, 3},
            {AlertType.Plant, 3},
            {AlertType.Water, 4},
            {AlertType.Harvest, 5}
        };
    }
}
