// Stand-in for UnityEngine.UI graphics (Graphic, Text, Image, Mask, GraphicRaycaster), not the engine.
using System.Collections.Generic;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        CanvasRenderer cr;
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer
        {
            get { if (cr == null) cr = GetComponent<CanvasRenderer>(); if (cr == null) cr = gameObject.AddComponent<CanvasRenderer>(); return cr; }
        }
        public int depth { get { var c = canvas; if (c == null) return -1; int i = 0; foreach (var g in c.GetComponentsInChildren<Graphic>()) { if (g == this) return i; i++; } return -1; } }
        // Fades act on the CanvasRenderer, worked out lazily from Time.time.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.Fade(null, alpha, duration, ignoreTimeScale); }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        { canvasRenderer.Fade(targetColor, useAlpha ? targetColor.a : (float?)null, duration, ignoreTimeScale); }
        /// <summary>
        /// The dirty calls do nothing here because nothing is drawn; Unity marks the graphic for
        /// rebuild on the next canvas update.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Always true here, unlike Unity, whose version also asks ICanvasRaycastFilter components
        /// on the object and its parents.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => true;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        // No glyph metrics here: a character is taken as half the font size wide, rich-text tags excluded.
        string Plain => supportRichText ? System.Text.RegularExpressions.Regex.Replace(t, "<[^>]*>", "") : t;
        public float preferredWidth { get { float w = 0f; foreach (var l in Plain.Split('\n')) w = Mathf.Max(w, l.Length * fontSize * 0.5f); return w; } }
        public float preferredHeight => Plain.Split('\n').Length * fontSize * lineSpacing;
    }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        Sprite over;
        float fill = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => over != null ? over : sprite; set => over = value; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        public Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        public override void SetNativeSize()
        {
            var s = overrideSprite; var rt = rectTransform;
            if (s == null || rt == null) return;
            var c = canvas;
            float k = c != null ? s.pixelsPerUnit / c.referencePixelsPerUnit : 1f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / k, s.rect.height / k);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// ignoreReversedGraphics is never read here, unlike Unity, which uses it to skip graphics
        /// facing away from the event camera.
        /// </summary>
        public bool ignoreReversedGraphics { get; set; } = true;
        Canvas Canvas => GetComponent<Canvas>();
        public override Camera eventCamera { get { var c = Canvas; return c == null ? null : c.EventCamera; } }
        public override int sortOrderPriority => Canvas != null && Canvas.renderMode == RenderMode.ScreenSpaceOverlay ? Canvas.sortingOrder : int.MinValue;
        public override void Raycast(PointerEventData data, List<RaycastResult> results)
        {
            var canvas = Canvas;
            if (canvas == null) return;
            canvas.rootCanvas.Drive();
            var cam = eventCamera;
            int depth = 0;
            var hits = new List<RaycastResult>();
            foreach (var g in canvas.GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (!g.enabled || !g.raycastTarget || g.rectTransform == null || g.canvasRenderer.cull) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, data.position, cam)) continue;
                if (!CanvasGroup.Allows(g.transform, true) || Clipped(g, data.position, cam) || !g.Raycast(data.position, cam)) continue;
                float dist = cam == null ? 0f : Vector3.Dot(cam.transform.rotation * Vector3.forward, g.transform.position - cam.transform.position);
                if (cam != null && dist < 0f) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, module = this, distance = dist, screenPosition = data.position, depth = depth, sortingLayer = canvas.sortingLayerID, sortingOrder = canvas.sortingOrder, worldPosition = g.transform.position });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++) { var h = hits[i]; h.index = results.Count; results.Add(h); }
        }
        static bool Clipped(Graphic g, Vector2 p, Camera cam)
        {
            for (var t = g.transform.parent; t != null; t = t.parent)
            {
                var m = t.GetComponent<Mask>();
                if (m != null && m.enabled && m.rectTransform != null && !RectTransformUtility.RectangleContainsScreenPoint(m.rectTransform, p, cam)) return true;
            }
            return false;
        }
    }
}
