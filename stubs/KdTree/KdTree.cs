// Stand-in for the KdTree library (codeandcats): nearest-neighbour search over added points, done as a linear scan.
using System.Collections.Generic;
using System.Linq;
using KdTree.Math;

namespace KdTree
{
    public class KdTree<TKey, TValue>
    {
        private readonly int _dimensions;
        private readonly ITypeMath<TKey> _math;
        private readonly List<KdTreeNode<TKey, TValue>> _nodes = new List<KdTreeNode<TKey, TValue>>();

        public KdTree(int dimensions, ITypeMath<TKey> math)
        {
            _dimensions = dimensions;
            _math = math;
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public void Add(TKey[] point, TValue value)
        {
            _nodes.Add(new KdTreeNode<TKey, TValue>(point, value));
        }

        public void Clear()
        {
            _nodes.Clear();
        }

        /// <summary>
        /// Each call sorts every node by squared distance, a linear scan, where the library
        /// searches its tree; equal distances keep the order the nodes were added.
        /// </summary>
        public KdTreeNode<TKey, TValue>[] GetNearestNeighbours(TKey[] point, int count)
        {
            return _nodes.OrderBy(n => _math.DistanceSquared(point, n.Point, _dimensions)).Take(count).ToArray();
        }
    }

    public class KdTreeNode<TKey, TValue>
    {
        public KdTreeNode(TKey[] point, TValue value)
        {
            Point = point;
            Value = value;
        }

        public TKey[] Point { get; }

        public TValue Value { get; }
    }
}

namespace KdTree.Math
{
    public interface ITypeMath<T>
    {
        double DistanceSquared(T[] a, T[] b, int dimensions);
    }

    public class FloatMath : ITypeMath<float>
    {
        public double DistanceSquared(float[] a, float[] b, int dimensions)
        {
            double sum = 0;
            for (var i = 0; i < dimensions; i++)
            {
                double d = a[i] - b[i];
                sum += d * d;
            }
            return sum;
        }
    }
}
