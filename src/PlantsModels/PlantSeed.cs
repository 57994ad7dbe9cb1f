/*
 * Holds a stack of seeds of one strain; after construction the count changes only through the
 * checked Add and Remove.
 */
using System;

namespace PlantsModels
{
    public class PlantSeed
    {
        private readonly IntProperty<PlantSeed> _count;

        public PlantSeed(PlantStrain strain, int count)
        {
            _count = new IntProperty<PlantSeed>(this, count);
            Strain = strain;
        }

        public IReadOnlyProperty<int, PlantSeed> Count
        {
            get { return _count; }
        }

        public PlantStrain Strain { get; private set; }

        /// <summary>
        /// Rejects zero and negative amounts with ArgumentException.
        /// </summary>
        public void Add(int count)
        {
            if (count <= 0)
            {
                throw new ArgumentException("Cannot add non-poisitvie count of seeds");
            }
            _count.Add(count);
        }
        
        /// <summary>
        /// Also rejects removing more than the current count, so a removal never takes the count
        /// below zero.
        /// </summary>
        public void Remove(int count)
        {
            if (count <= 0)
            {
                throw new ArgumentException("Cannot remove non-poisitvie count of seeds");
            }
            if (count > _count.Value)
            {
                throw new ArgumentException("Cannot remove more than exist count of seeds");
            }
            _count.Subtract(count);
        }
    }
}
