// Stand-in for the Unity engine: colliders and physics queries. Rays hit the axis-aligned boxes of enabled box
// colliders on active objects, not triggers (every object is on layer 0, and a scene keeps its trigger zones on a layer
// that taps skip; rotation is ignored); triggers see the boxes and, for any other collider, its point.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = -5;

        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in Hits(ray, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask).ToArray();
        }

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if ((layerMask & 1) == 0)
            {
                return hits;
            }
            foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                var box = (BoxCollider)o;
                if (!box.enabled || box.isTrigger)
                {
                    continue;
                }
                Bounds(box, out Vector3 min, out Vector3 max);
                float distance;
                if (Intersects(ray, min, max, out distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance });
                }
            }
            return hits;
        }

        /// <summary>
        /// Once a frame, after the fixed steps: two enabled colliders on active objects, one of them a trigger, whose
        /// bounds begin or cease to overlap send OnTriggerEnter/OnTriggerExit(the other) to the scripts of both objects
        /// (also disabled ones, as Unity does); a collider that is disabled or goes away sends no exit.
        /// </summary>
        internal static void UpdateTriggers()
        {
            var colliders = new List<Collider>();
            foreach (GameObject go in EngineLoop._objects)
            {
                foreach (Component c in go._components)
                {
                    if (c is Collider collider && collider.enabled && !go._destroyed && go.activeInHierarchy)
                    {
                        colliders.Add(collider);
                    }
                }
            }
            // Overlaps count without any Rigidbody; Unity sends trigger messages only when at
            // least one collider of the pair has a Rigidbody, and it also sends OnTriggerStay each
            // physics step, which this stub never does.
            var touching = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.FindAll(c => c.isTrigger))
            {
                Bounds(trigger, out Vector3 min, out Vector3 max);
                foreach (Collider other in colliders)
                {
                    Bounds(other, out Vector3 otherMin, out Vector3 otherMax);
                    bool overlap = other != trigger && !touching.Contains((other, trigger));
                    for (int axis = 0; axis < 3; axis++)
                    {
                        overlap &= min[axis] <= otherMax[axis] && otherMin[axis] <= max[axis];
                    }
                    if (overlap)
                    {
                        touching.Add((trigger, other));
                    }
                }
            }
            var exits = new List<(Collider, Collider)>(_touching);
            exits.RemoveAll(pair => touching.Contains(pair) || !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2));
            var enters = new List<(Collider, Collider)>(touching);
            enters.RemoveAll(_touching.Contains);
            _touching = touching;
            exits.ForEach(pair => Send(pair, "OnTriggerExit"));
            enters.ForEach(pair => Send(pair, "OnTriggerEnter"));
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            foreach (var (to, other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                foreach (Component c in to._gameObject._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb)
                    {
                        EngineLoop.Call(mb, Messages.Find(mb.GetType(), message, typeof(Collider)), other);
                    }
                }
            }
        }

        private static void Bounds(Collider collider, out Vector3 min, out Vector3 max)
        {
            min = max = collider.transform.position;
            if (collider is BoxCollider box)
            {
                Vector3 scale = box.transform.LossyScale;
                Vector3 half = Abs(Vector3.Scale(box.size, scale) * 0.5f);
                Vector3 middle = box.transform.position + Vector3.Scale(box.center, scale);
                min = middle - half;
                max = middle + half;
            }
        }

        private static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }

        private static bool Intersects(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            // Because near starts at 0, a ray whose origin lies inside a box hits it at distance
            // 0; Unity's raycasts do not detect colliders that contain the ray's origin.
            float near = 0f, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Mathf.Abs(direction) < 1e-8f)
                {
                    if (origin < min[axis] || origin > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin) / direction, t2 = (max[axis] - origin) / direction;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }
}
