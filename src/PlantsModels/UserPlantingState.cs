/*
 * Per-user seed counts keyed by string, held in one dictionary.
 */
using System.Collections.Generic;

namespace PlantsModels
{
    public class UserPlantingState
    {
        public Dictionary<string, int> Seeds;
    }
}
