// Stand-in for UnityEngine Canvas, CanvasGroup, CanvasRenderer and RectTransform, not the engine.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        Camera Cam => renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { var c = this; for (var p = transform.parent; p != null; p = p.parent) { var k = p.GetComponent<Canvas>(); if (k != null) c = k; } return c; } }
        internal bool Driven => renderMode != RenderMode.WorldSpace && isRootCanvas;
        public Rect pixelRect => Cam != null ? Cam.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
        internal Vector2 DrivenSize { get { var r = pixelRect; return new Vector2(r.width / scaleFactor, r.height / scaleFactor); } }
        // A root screen-space canvas spans the screen: its world units are screen pixels (overlay)
        // or lie on the camera's plane at planeDistance.
        internal void Drive()
        {
            if (!Driven) return;
            var t = transform;
            var cam = Cam;
            if (cam == null)
            {
                var r = pixelRect;
                t.position = new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f);
                t.rotation = Quaternion.identity;
                t.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            }
            else
            {
                t.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, planeDistance));
                t.rotation = cam.transform.rotation;
                float h = cam.orthographic ? cam.orthographicSize * 2f : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float s = h / Mathf.Max(1f, cam.pixelHeight) * scaleFactor;
                t.localScale = new Vector3(s, s, s);
            }
        }
        internal Camera EventCamera => Cam;
        public static void ForceUpdateCanvases()
        {
            foreach (var c in Object.FindObjectsOfType<Canvas>()) if (c != null) c.Drive();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        // Walks the groups up the hierarchy, as the engine does for Selectable and raycasts.
        internal static bool Allows(Transform t, bool raycast)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (raycast ? !g.blocksRaycasts : !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class CanvasRenderer : Component
    {
        float a0 = 1f, a1 = 1f, start, dur;
        Color c0 = Color.white, c1 = Color.white;
        bool unscaled;
        float Now => unscaled ? Time.unscaledTime : Time.time;
        float K => dur <= 0f ? 1f : Mathf.Clamp01((Now - start) / dur);
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public void SetAlpha(float alpha) { a0 = a1 = alpha; dur = 0f; }
        public float GetAlpha() => Mathf.Lerp(a0, a1, K);
        public void SetColor(Color color) { c0 = c1 = color; dur = 0f; }
        public Color GetColor() => Color.Lerp(c0, c1, K);
        /// <summary>
        /// Empty in this stub; Unity removes the renderer's cached geometry here.
        /// </summary>
        public void Clear() { }
        internal void Fade(Color? col, float? alpha, float duration, bool ignoreTimeScale)
        {
            float a = GetAlpha(); Color c = GetColor();
            a0 = a; c0 = c; unscaled = ignoreTimeScale; start = Now; dur = duration;
            a1 = alpha ?? a;
            c1 = col.HasValue ? new Color(col.Value.r, col.Value.g, col.Value.b, c.a) : c;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }
        Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), pv = new Vector2(0.5f, 0.5f), sd = new Vector2(100f, 100f);

        Canvas DrivingCanvas { get { var c = GetComponent<Canvas>(); return c != null && c.Driven ? c : null; } }
        Vector2 ParentSize { get { var p = parent as RectTransform; return p == null ? Vector2.zero : p.rect.size; } }
        Vector2 ParentMin { get { var p = parent as RectTransform; return p == null ? Vector2.zero : p.rect.min; } }
        Vector2 AnchorRef
        {
            get
            {
                Vector2 s = ParentSize, m = ParentMin;
                return new Vector2(m.x + s.x * Mathf.Lerp(aMin.x, aMax.x, pv.x), m.y + s.y * Mathf.Lerp(aMin.y, aMax.y, pv.y));
            }
        }
        public Vector2 anchoredPosition
        {
            get { var c = DrivingCanvas; if (c != null) { c.Drive(); return Vector2.zero; } var l = localPosition; var r = AnchorRef; return new Vector2(l.x - r.x, l.y - r.y); }
            set { var r = AnchorRef; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); var l = localPosition; localPosition = new Vector3(l.x, l.y, value.z); }
        }
        public Vector2 anchorMin { get => aMin; set { var a = anchoredPosition; aMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => aMax; set { var a = anchoredPosition; aMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => pv; set { var a = anchoredPosition; pv = value; anchoredPosition = a; } }
        public Vector2 sizeDelta
        {
            get { var c = DrivingCanvas; return c != null ? c.DrivenSize : sd; }
            set => sd = value;
        }
        public Rect rect
        {
            get
            {
                var c = DrivingCanvas;
                Vector2 s;
                if (c != null) { c.Drive(); s = c.DrivenSize; }
                else { var p = ParentSize; s = new Vector2(p.x * (aMax.x - aMin.x) + sd.x, p.y * (aMax.y - aMin.y) + sd.y); }
                return new Rect(-pv.x * s.x, -pv.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return new Vector2(a.x - sd.x * pv.x, a.y - sd.y * pv.y); }
            set
            {
                var o = value - offsetMin;
                var a = anchoredPosition;
                sd -= o;
                anchoredPosition = new Vector2(a.x + o.x * (1f - pv.x), a.y + o.y * (1f - pv.y));
            }
        }
        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return new Vector2(a.x + sd.x * (1f - pv.x), a.y + sd.y * (1f - pv.y)); }
            set
            {
                var o = value - offsetMax;
                var a = anchoredPosition;
                sd += o;
                anchoredPosition = new Vector2(a.x + o.x * pv.x, a.y + o.y * pv.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentSize;
            if (axis == Axis.Horizontal) sd = new Vector2(size - p.x * (aMax.x - aMin.x), sd.y);
            else sd = new Vector2(sd.x, size - p.y * (aMax.y - aMin.y));
        }
        public void GetLocalCorners(Vector3[] c)
        {
            var r = rect;
            c[0] = new Vector3(r.xMin, r.yMin, 0f); c[1] = new Vector3(r.xMin, r.yMax, 0f);
            c[2] = new Vector3(r.xMax, r.yMax, 0f); c[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] c)
        {
            GetLocalCorners(c);
            for (int i = 0; i < 4; i++) c[i] = TransformPoint(c[i]);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            if (cam != null && !cam.orthographic) world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, (rect.position - cam.transform.position).magnitude));
            var l = rect.InverseTransformPoint(world);
            localPoint = new Vector2(l.x, l.y);
            // Always returns true in this stub; Unity returns false when the screen point's ray
            // does not hit the rectangle's plane.
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var l) && rect.rect.Contains(l);
    }
}
