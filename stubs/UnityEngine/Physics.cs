// Stand-in for the Unity engine: colliders and physics queries. Rays hit the axis-aligned boxes of enabled box
// colliders on active objects (every object is on layer 0; rotation is ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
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
                if (!box.enabled)
                {
                    continue;
                }
                Vector3 scale = box.transform.LossyScale;
                Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
                Vector3 middle = box.transform.position + Vector3.Scale(box.center, scale);
                float distance;
                if (Intersects(ray, middle - Abs(half), middle + Abs(half), out distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance });
                }
            }
            return hits;
        }

        private static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }

        private static bool Intersects(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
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
