// Stand-in for UnityEngine Camera and Light, not the engine.
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float asp = -1f;
        [System.NonSerialized] internal bool seen;
        public Camera() { RenderLoop.Ensure(); }
        bool On => enabled && gameObject != null && gameObject.activeInHierarchy;
        static IEnumerable<Camera> Live => Object.FindObjectsOfType<Camera>().Where(c => c != null && c.On);
        public static Camera main => Live.FirstOrDefault(c => c.CompareTag("MainCamera"));
        /// <summary>
        /// Always null in this stub; Unity returns the camera that is rendering while inside
        /// rendering callbacks.
        /// </summary>
        public static Camera current => null;
        public static Camera[] allCameras => Live.OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        float FullW => targetTexture != null ? targetTexture.width : Screen.width;
        float FullH => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get { var r = rect; return new Rect(r.x * FullW, r.y * FullH, r.width * FullW, r.height * FullH); }
            set => rect = new Rect(value.x / FullW, value.y / FullH, value.width / FullW, value.height / FullH);
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect { get => asp > 0 ? asp : pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f; set => asp = value; }
        public void ResetAspect() { asp = -1f; }
        /// <summary>
        /// Empty in this stub: nothing is drawn and targetTexture is left untouched, unlike Unity,
        /// which renders the camera on demand.
        /// </summary>
        public void Render() { }

        float HalfH(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfH(v.z);
            var local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = HalfH(local.z);
            if (h == 0f) h = 1e-6f;
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            var r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var fwd = transform.rotation * Vector3.forward;
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), fwd);
            var p = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(p, (p - transform.position).normalized);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));

        internal bool Sees(Bounds b)
        {
            Vector3 mn = b.min, mx = b.max;
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var c in new[] { mn, mx, new Vector3(mn.x, mx.y, mn.z), new Vector3(mx.x, mn.y, mx.z) })
            {
                var v = WorldToViewportPoint(c);
                x0 = Mathf.Min(x0, v.x); y0 = Mathf.Min(y0, v.y); x1 = Mathf.Max(x1, v.x); y1 = Mathf.Max(y1, v.y);
            }
            return x1 >= 0f && x0 <= 1f && y1 >= 0f && y0 <= 1f;
        }
        internal bool Sees(Bounds b, int layer) => (cullingMask & (1 << layer)) != 0 && Sees(b);
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
    }
}
