// Stand-in for UnityEngine.UI selectables (Selectable, Button, Slider, InputField, ScrollRect), not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    [Serializable]
    public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal", highlightedTrigger = "Highlighted", pressedTrigger = "Pressed", disabledTrigger = "Disabled";
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }
        static readonly List<Selectable> all = new List<Selectable>();
        public static List<Selectable> allSelectables { get { all.RemoveAll(s => s == null); return all; } }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [NonSerialized] bool hover, down, selected;
        public bool interactable { get => m_Interactable; set { if (m_Interactable == value) return; m_Interactable = value; Refresh(); } }
        [field: SerializeField] public Transition transition { get; set; } = Transition.ColorTint;
        // Prefabs made in the editor get their own Graphic as target; do the same when none was set.
        public Graphic targetGraphic { get => m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); set { m_TargetGraphic = value; Refresh(); } }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        [field: SerializeField] public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        [field: SerializeField] public SpriteState spriteState { get; set; }
        [field: SerializeField] public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();
        public Animator animator => GetComponent<Animator>();

        public Selectable() { RenderLoop.Ensure(); }
        protected virtual void OnEnable() { if (!all.Contains(this)) all.Add(this); Refresh(true); }
        protected virtual void OnDisable() { all.Remove(this); hover = down = false; Refresh(true); }
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, false);
        protected SelectionState currentSelectionState
            => !IsInteractable() ? SelectionState.Disabled : down ? SelectionState.Pressed : hover || selected ? SelectionState.Highlighted : SelectionState.Normal;
        protected bool IsHighlighted(BaseEventData e) => hover || selected;
        protected bool IsPressed() => down;

        void Refresh(bool instant = false)
        {
            if (!IsActive()) return;
            var st = currentSelectionState;
            var cb = colors;
            switch (transition)
            {
                case Transition.ColorTint:
                    var c = st == SelectionState.Disabled ? cb.disabledColor : st == SelectionState.Pressed ? cb.pressedColor : st == SelectionState.Highlighted ? cb.highlightedColor : cb.normalColor;
                    if (targetGraphic != null) targetGraphic.CrossFadeColor(c * cb.colorMultiplier, instant ? 0f : cb.fadeDuration, true, true);
                    break;
                case Transition.SpriteSwap:
                    var ss = spriteState;
                    if (image != null) image.overrideSprite = st == SelectionState.Disabled ? ss.disabledSprite : st == SelectionState.Pressed ? ss.pressedSprite : st == SelectionState.Highlighted ? ss.highlightedSprite : null;
                    break;
                case Transition.Animation:
                    var t = animationTriggers; var an = animator;
                    if (an == null || !an.enabled || t == null) break;
                    foreach (var n in new[] { t.normalTrigger, t.highlightedTrigger, t.pressedTrigger, t.disabledTrigger }) an.ResetTrigger(n);
                    an.SetTrigger(st == SelectionState.Disabled ? t.disabledTrigger : st == SelectionState.Pressed ? t.pressedTrigger : st == SelectionState.Highlighted ? t.highlightedTrigger : t.normalTrigger);
                    break;
            }
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }
        public virtual void OnSelect(BaseEventData eventData) { selected = true; Refresh(); }
        public virtual void OnDeselect(BaseEventData eventData) { selected = false; Refresh(); }
        public virtual void OnPointerEnter(PointerEventData eventData) { hover = true; Refresh(); }
        public virtual void OnPointerExit(PointerEventData eventData) { hover = false; Refresh(); }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) Select();
            down = true; Refresh();
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            down = false; Refresh();
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [field: SerializeField] public Direction direction { get; set; }
        [field: SerializeField] public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>
        /// fillRect and handleRect are only stored here: Set never moves them, unlike Unity, where
        /// each value change updates their anchors to match normalizedValue.
        /// </summary>
        [field: SerializeField] public RectTransform fillRect { get; set; }
        [field: SerializeField] public RectTransform handleRect { get; set; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        void Set(float v, bool send)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (send) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [NonSerialized] bool focused;
        [field: SerializeField] public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        [field: SerializeField] public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        [field: SerializeField] public Text textComponent { get; set; }
        [field: SerializeField] public Graphic placeholder { get; set; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public bool isFocused => focused;
        public int caretPosition { get; set; }
        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                caretPosition = Math.Min(caretPosition, v.Length);
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Here only ActivateInputField and OnSubmit give focus; selecting or clicking the field
        /// does not, unlike Unity, whose field activates when selected.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            if (IsInteractable()) onEndEdit.Invoke(m_Text);
        }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !focused) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        // Host-facing: type text into a focused field, as a player would.
        public void Type(string s) { if (focused) text = m_Text + s; }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [field: SerializeField] public RectTransform content { get; set; }
        [field: SerializeField] public RectTransform viewport { get; set; }
        [field: SerializeField] public bool horizontal { get; set; } = true;
        [field: SerializeField] public bool vertical { get; set; } = true;
        [field: SerializeField] public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        /// <summary>
        /// velocity is only stored here: nothing moves the content by it or slows it down, unlike
        /// Unity, where LateUpdate applies it with inertia and deceleration.
        /// </summary>
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
        RectTransform View => viewport != null ? viewport : transform as RectTransform;
        // Content and view are compared in the view's space (content is the view's child, unscaled).
        float Get(int ax)
        {
            if (content == null || View == null) return 0f;
            Rect v = View.rect, c = content.rect;
            Vector3 lp = content.localPosition;
            float vMin = ax == 0 ? v.xMin : v.yMin, vSize = ax == 0 ? v.width : v.height;
            float cMin = (ax == 0 ? lp.x + c.xMin : lp.y + c.yMin), cSize = ax == 0 ? c.width : c.height;
            float hidden = cSize - vSize;
            if (hidden <= 0f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / hidden;
        }
        void Set(int ax, float n)
        {
            if (content == null || View == null) return;
            Rect v = View.rect, c = content.rect;
            float vSize = ax == 0 ? v.width : v.height, cSize = ax == 0 ? c.width : c.height, hidden = cSize - vSize;
            if (hidden <= 0f) return;
            float delta = (Get(ax) - n) * hidden;
            if (Mathf.Approximately(delta, 0f)) return;
            var a = content.anchoredPosition;
            content.anchoredPosition = ax == 0 ? new Vector2(a.x + delta, a.y) : new Vector2(a.x, a.y + delta);
            onValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }
        public Vector2 normalizedPosition { get => new Vector2(Get(0), Get(1)); set { Set(0, value.x); Set(1, value.y); } }
    }
}
