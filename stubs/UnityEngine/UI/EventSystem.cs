// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the current selection, event data, handler
// interfaces and ExecuteEvents, which the host or a test uses to click, move or submit, so the game's UI code can
// run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) => m_EventSystem = eventSystem;

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set
            {
                if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this);
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    /// <summary>Sends an event to the enabled handlers on a GameObject.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<in T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, e) => h.OnMove((AxisEventData)e);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);

        /// <returns>Whether any handler got the event.</returns>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Unity's ExecuteEvents sends nothing when the target GameObject is not active in the
            // hierarchy. This stub checks only each Behaviour handler's isActiveAndEnabled, so a
            // handler that is not a Behaviour still gets the event on an inactive object.
            if (target == null) return false;
            var handlers = new List<T>();
            foreach (var handler in target.GetComponents<T>())
                if (handler is not Behaviour b || b.isActiveAndEnabled) handlers.Add(handler);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }

    /// <summary>
    /// Unlike Unity's EventSystem, this one has no Update and no input modules, so it raises no
    /// pointer, move or submit event on its own; the host or a test must call ExecuteEvents.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();

        static EventSystem() => EngineLoop.Resetting += Systems.Clear;

        private GameObject m_CurrentSelected;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get => Systems.Count > 0 ? Systems[0] : null;
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Systems.Contains(this)) Systems.Add(this);
        }

        protected override void OnDisable()
        {
            Systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>Deselects the old object (IDeselectHandler) and selects the new one (ISelectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            alreadySelecting = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                alreadySelecting = false;
            }
        }
    }
}
