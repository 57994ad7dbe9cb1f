// Stand-in for the Unity engine: Camera; nothing is drawn, projections come from its transform, settings and the screen size.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
        }

        /// <summary>The first enabled camera tagged "MainCamera", else null.</summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); }
        }

        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        private float PixelWidth => TargetWidth * rect.width;
        private float PixelHeight => TargetHeight * rect.height;

        public float aspect => PixelHeight > 0f ? PixelWidth / PixelHeight : 1f;

        /// <summary>
        /// Draws nothing here; in Unity, Render draws the camera's view into its target at once.
        /// </summary>
        public void Render()
        {
        }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeightAt(local.z);
            float hw = hh * aspect;
            return new Vector3((local.x / hw + 1f) * 0.5f, (local.y / hh + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * TargetWidth + v.x * PixelWidth, rect.y * TargetHeight + v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x - rect.x * TargetWidth) / PixelWidth;
            float vy = (position.y - rect.y * TargetHeight) / PixelHeight;
            float hh = HalfHeightAt(position.z);
            float hw = hh * aspect;
            Vector3 local = new Vector3((vx * 2f - 1f) * hw, (vy * 2f - 1f) * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
