using UnityEngine;

namespace PlantsModels
{
    /// <summary>
    /// Weights of a strain's stats in its market points, which share out the demand. Every strain
    /// gets at least 1 point, so shares never divide by zero.
    /// </summary>
    public class PlantsPointsData
    {
        public float Base = 1f;
        public float Strength;
        public float Successful;
        public float ProductBasePrice;

        public int CalculatePoints(PlantStrainType strain)
        {
            var points = Base + Strength * strain.Strength + Successful * strain.Successful + ProductBasePrice * strain.ProductBasePrice;
            return Mathf.Max(1, Mathf.RoundToInt(points));
        }
    }
}
