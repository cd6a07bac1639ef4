// Stand-in for Unity's EventSystems module (EventSystem, UIBehaviour, EventTrigger, event data, handler interfaces,
// ExecuteEvents): there is no pointer here, so nothing is ever under the pointer; ExecuteEvents.Execute sends an event
// to a GameObject's handlers (as an input module would) and EventTrigger runs the callbacks of its matching entries.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour with Unity's IsActive check.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return this.isActiveAndEnabled; }
    }

    public class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return this.m_Used; } }
        public virtual void Use() { this.m_Used = true; }
        public virtual void Reset() { this.m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem eventSystem;
        public BaseEventData(EventSystem _eventSystem) { this.eventSystem = _eventSystem; }
        /// <summary>
        /// A plain property in this stub; Unity's reads and sets the event system's current
        /// selection.
        /// </summary>
        public GameObject selectedObject { get; set; }
        /// <summary>
        /// In this stub this returns the EventSystem passed to the constructor; Unity's returns the
        /// active input module.
        /// </summary>
        public EventSystem currentInputModule { get { return this.eventSystem; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem _eventSystem) : base(_eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    /// <summary>The scene's event system; current is the first enabled one (or the one set as current).</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set { if (systems.Remove(value)) systems.Insert(0, value); }
        }
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }

        protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected virtual void OnDisable() { systems.Remove(this); }

        /// <summary>
        /// This only stores the object; Unity also sends deselect and select events to the old and
        /// new objects. The second overload ignores its event data.
        /// </summary>
        public void SetSelectedGameObject(GameObject _selected) { this.currentSelectedGameObject = _selected; }
        public void SetSelectedGameObject(GameObject _selected, BaseEventData _pointer) { this.currentSelectedGameObject = _selected; }

        /// <summary>No pointer exists here, so no pointer is over a UI object.</summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int _pointerId) { return false; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Sends an event to the handlers on a GameObject (what the input module does for a pointer).</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static bool Execute<T>(GameObject _target, BaseEventData _eventData, EventFunction<T> _functor) where T : IEventSystemHandler
        {
            if (_target == null || !_target.activeInHierarchy) return false;
            bool handled = false;
            foreach (MonoBehaviour script in _target.GetComponents<MonoBehaviour>())
            {
                if (script is T && script.isActiveAndEnabled)
                {
                    // No try/catch here, so a throwing handler ends the call; Unity catches and
                    // logs the exception and goes on.
                    _functor((T)(object)script, _eventData);
                    handled = true;
                }
            }
            return handled;
        }

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    /// <summary>Holds entries (event type and callback); Raise runs the callbacks of the matching entries.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { if (this.m_Delegates == null) this.m_Delegates = new List<Entry>(); return this.m_Delegates; }
            set { this.m_Delegates = value; }
        }

        /// <summary>Runs the callbacks registered for the event type (what the input module does on a pointer event).</summary>
        public void Raise(EventTriggerType _id, BaseEventData _data)
        {
            foreach (Entry entry in this.triggers.ToArray())
            {
                if (entry.eventID == _id && entry.callback != null)
                {
                    entry.callback.Invoke(_data);
                }
            }
        }

        /// <summary>
        /// This stub implements only the down, up and click handlers. Unity's EventTrigger also
        /// takes enter, exit, drag, drop, scroll, select and other events from the input module.
        /// Here those reach the entries only through Raise.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData _eventData) { this.Raise(EventTriggerType.PointerDown, _eventData); }
        public virtual void OnPointerUp(PointerEventData _eventData) { this.Raise(EventTriggerType.PointerUp, _eventData); }
        public virtual void OnPointerClick(PointerEventData _eventData) { this.Raise(EventTriggerType.PointerClick, _eventData); }
    }
}
