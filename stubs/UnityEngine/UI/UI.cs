// Stand-in for Unity's UI components (UnityEngine.UI): graphics keep colour and sprite, selectables keep their
// state and navigate between each other, buttons click, sliders clamp and report, scroll rects move their
// content, so the game's UI code can run without the engine. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        private static readonly List<Selectable> Enabled = new List<Selectable>();

        static Selectable() => EngineLoop.Resetting += Enabled.Clear;

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        /// <summary>Turning it off drops the selection if this object holds it.</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Enabled.Contains(this)) Enabled.Add(this);
        }

        protected override void OnDisable()
        {
            Enabled.Remove(this);
            base.OnDisable();
        }

        /// <summary>Interactable itself and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                // Unity's Selectable checks every CanvasGroup on each object up the hierarchy.
                // This stub looks only at the one CanvasGroup that TryGetComponent finds on each
                // object.
                if (!t.TryGetComponent(out CanvasGroup group) || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual Selectable FindSelectableOnLeft() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnUp, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnDown, Vector3.down);

        private Selectable Find(Navigation.Mode axis, Selectable explicitTarget, Vector3 localDirection)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * localDirection) : null;
        }

        /// <summary>The enabled, interactable selectable that lies most nearly along the direction and closest.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var other in Enabled)
            {
                if (other == this || other == null || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None) continue;
                // Unity measures from the point on this selectable's rectangle edge in the search
                // direction. This stub measures between transform positions, so its choice can
                // differ from Unity's for large or offset rectangles.
                Vector3 offset = other.transform.position - transform.position;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0f) continue;
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable target = eventData.moveDir switch
            {
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                _ => null
            };
            if (target != null && target.IsActive()) eventData.selectedObject = target.gameObject;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        private void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    /// <summary>A left-to-right slider.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        /// <summary>Clamped to the range and rounded for whole numbers; listeners hear only real changes.</summary>
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        private float Step => m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;

        /// <summary>Left and right change the value; up and down navigate.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            // Unity's Slider changes the value on Left or Right only when FindSelectableOnLeft or
            // FindSelectableOnRight gives null, and navigates otherwise. This stub always changes
            // the value, even when navigation names an explicit left or right target.
            if (eventData.moveDir == MoveDirection.Left) Set(value - Step);
            else if (eventData.moveDir == MoveDirection.Right) Set(value + Step);
            else base.OnMove(eventData);
        }
    }

    /// <summary>Scrolling moves the content's anchored position against the viewport; nothing is dragged or eased.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        /// <summary>0 at the bottom end of the content, 1 at the top.</summary>
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        // Content's and view's extents along an axis, in the view's local space.
        private void Extents(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            RectTransform view = ViewRect;
            Rect viewRect = view.rect;
            viewMin = viewRect.min[axis];
            viewSize = viewRect.size[axis];
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float min = float.MaxValue, max = float.MinValue;
            foreach (var corner in corners)
            {
                float v = view.InverseTransformPoint(corner)[axis];
                min = Mathf.Min(min, v);
                max = Mathf.Max(max, v);
            }
            contentMin = min;
            contentSize = max - min;
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Extents(axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Extents(axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize);
            // Unity's ScrollRect uses Elastic movement by default and pulls content set past
            // either end back in LateUpdate. This stub leaves the content where it is set, with no
            // velocity or clamping.
            float targetMin = viewMin - value * (contentSize - viewSize);
            Vector2 position = m_Content.anchoredPosition;
            position[axis] += targetMin - contentMin;
            m_Content.anchoredPosition = position;
        }
    }
}
