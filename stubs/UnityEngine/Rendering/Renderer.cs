// Stand-in for UnityEngine renderers, not the engine.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class Renderer : Component
    {
        bool on = true;
        [System.NonSerialized] bool instanced;
        [System.NonSerialized] internal bool seen, wasVisible;
        public Renderer() { RenderLoop.Ensure(); }
        Material[] mats = new Material[0];
        public bool enabled { get => on; set => on = value; }
        public string sortingLayerName { get => sortingLayer; set => sortingLayer = value ?? "Default"; }
        string sortingLayer = "Default";
        /// <summary>
        /// sortingLayerID is kept apart from sortingLayerName here, so setting one leaves the other
        /// unchanged, unlike Unity, where both name the same sorting layer.
        /// </summary>
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; instanced = true; } }
        public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } set { sharedMaterials = value; instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < mats.Length; i++) if (mats[i] != null) { var m = new Material(mats[i]); m.name = mats[i].name + " (Instance)"; mats[i] = m; }
        }
        protected virtual void LocalRect(out Vector2 min, out Vector2 max) { min = max = Vector2.zero; }
        public virtual Bounds bounds
        {
            get
            {
                LocalRect(out Vector2 a, out Vector2 b);
                var t = transform;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                foreach (var c in new[] { new Vector3(a.x, a.y, 0), new Vector3(a.x, b.y, 0), new Vector3(b.x, a.y, 0), new Vector3(b.x, b.y, 0) })
                { var w = t.TransformPoint(c); lo = Vector3.Min(lo, w); hi = Vector3.Max(hi, w); }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
        public bool isVisible => VisibleTo(Camera.allCameras);
        internal bool VisibleTo(Camera[] cams)
        {
            if (!on || !gameObject.activeInHierarchy) return false;
            var b = bounds;
            foreach (var cam in cams) if (cam.Sees(b, gameObject.layer)) return true;
            return false;
        }
    }

    public class SpriteRenderer : Renderer
    {
        Vector2 sz;
        bool sized;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get => sized || sprite == null ? sz : (Vector2)sprite.bounds.size; set { sz = value; sized = true; } }
        protected override void LocalRect(out Vector2 min, out Vector2 max)
        {
            if (sprite == null) { min = max = Vector2.zero; return; }
            Bounds b = sprite.bounds;
            if (drawMode != SpriteDrawMode.Simple) b = new Bounds(b.center, size);
            min = b.min; max = b.max;
            if (flipX) { float x = min.x; min.x = -max.x; max.x = -x; }
            if (flipY) { float y = min.y; min.y = -max.y; max.y = -y; }
        }
    }

    /// <summary>
    /// MeshRenderer adds nothing here, so its bounds come from the base zero rect and form a
    /// zero-size box at the transform, unlike Unity, where they enclose the mesh being drawn.
    /// </summary>
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        List<Vector3> pts = new List<Vector3>();
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount
        {
            get => pts.Count;
            set { while (pts.Count < value) pts.Add(Vector3.zero); if (pts.Count > value) pts.RemoveRange(value, pts.Count - value); }
        }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetVertexCount(int n) { positionCount = n; }
        public void SetPosition(int i, Vector3 p) { pts[i] = p; }
        public Vector3 GetPosition(int i) => pts[i];
        public void SetPositions(Vector3[] p) { for (int i = 0; i < p.Length && i < pts.Count; i++) pts[i] = p[i]; }
        public int GetPositions(Vector3[] p) { int n = System.Math.Min(p.Length, pts.Count); for (int i = 0; i < n; i++) p[i] = pts[i]; return n; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        /// <summary>
        /// These bounds enclose only the points and ignore startWidth and endWidth, unlike Unity,
        /// whose line bounds include the line's width.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (pts.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                foreach (var p in pts) { var w = useWorldSpace ? p : transform.TransformPoint(p); lo = Vector3.Min(lo, w); hi = Vector3.Max(hi, w); }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }
    public enum TextAlignment { Left, Center, Right }
}
