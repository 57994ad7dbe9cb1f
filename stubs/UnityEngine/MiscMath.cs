// Stand-in for the Unity engine: Bounds, Ray, Plane, Keyframe, AnimationCurve and GeometryUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public struct Ray
    {
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => _direction;
            set => _direction = value.normalized;
        }
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance;
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set
            {
                _keys.Clear();
                _keys.AddRange(value);
                _keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < _keys.Count && _keys[index].time < key.time)
            {
                index++;
            }
            if (index < _keys.Count && _keys[index].time == key.time)
            {
                return -1;
            }
            _keys.Insert(index, key);
            return index;
        }

        /// <summary>Hermite interpolation between the keys; times outside the keys clamp to the end values.</summary>
        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
            {
                return 0f;
            }
            // Times outside the keys always clamp to the end values; Unity does this only while
            // preWrapMode and postWrapMode clamp, and repeats the curve under Loop or PingPong.
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = _keys[i - 1];
            Keyframe k1 = _keys[i];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            // Plain cubic Hermite over the tangents, which matches Unity only for keys without
            // weighted tangents; Unity's weighted keys, which bend a segment by their in and out
            // weights, have no counterpart here.
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }

    public sealed class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes of the camera's view, normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Plane Make(Vector3 normal, Vector3 point) => new Plane(rotation * normal, position + rotation * point);
            float aspect = camera.aspect;
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            if (camera.orthographic)
            {
                float hh = camera.orthographicSize;
                float hw = hh * aspect;
                return new[]
                {
                    Make(Vector3.right, new Vector3(-hw, 0f, 0f)), Make(Vector3.left, new Vector3(hw, 0f, 0f)),
                    Make(Vector3.up, new Vector3(0f, -hh, 0f)), Make(Vector3.down, new Vector3(0f, hh, 0f)),
                    Make(Vector3.forward, new Vector3(0f, 0f, near)), Make(Vector3.back, new Vector3(0f, 0f, far)),
                };
            }
            float tan = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new[]
            {
                Make(new Vector3(1f, 0f, tan * aspect), Vector3.zero), Make(new Vector3(-1f, 0f, tan * aspect), Vector3.zero),
                Make(new Vector3(0f, 1f, tan), Vector3.zero), Make(new Vector3(0f, -1f, tan), Vector3.zero),
                Make(Vector3.forward, new Vector3(0f, 0f, near)), Make(Vector3.back, new Vector3(0f, 0f, far)),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
