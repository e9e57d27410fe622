// Stand-in for the game engine (UnityEngine.EventSystems): the UI event system; its state is kept, events are sent by code
// (nothing is pointed at or raycast headless).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1 }

    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public interface ICancelHandler : IEventSystemHandler { }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return this.isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        /// <summary>Makes the data ready for the next event; this stand-in keeps no per-event state here.</summary>
        public virtual void Reset() { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>
        /// position and pointerId have no setter here, so they always stay at their defaults, while
        /// Unity lets input modules set them.
        /// </summary>
        public Vector2 position { get; }
        public Vector2 delta { get; set; }
        public int pointerId { get; }
    }

    public struct RaycastResult
    {
        /// <summary>
        /// The property has no setter here, so it is always null, while Unity's RaycastResult has a
        /// settable gameObject field.
        /// </summary>
        public GameObject gameObject { get; }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return this.GetComponent<EventSystem>(); } }

        public abstract void Process();
    }

    // The first enabled event system is current; its input module is the first enabled one on its object.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (BaseInputModule m in this.GetComponents<BaseInputModule>())
                {
                    if (m.IsActive()) return m;
                }
                return null;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only the selection is stored in this stub, while Unity also sends deselect and select
        /// events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { this.currentSelectedGameObject = selected; }

        // No pointing device over anything headless.
        public bool IsPointerOverGameObject() { return false; }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerEnter;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in this.triggers.ToArray())
            {
                if (e.eventID == id) e.callback?.Invoke(eventData);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { this.Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { this.Execute(EventTriggerType.PointerExit, eventData); }
    }
}
