// Stand-in for Unity's EventSystems (engine code that cannot run here): an EventSystem always exists, no UI raycasts,
// an EventTrigger calls its entries' listeners when its pointer methods are called.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// These are only the five pointer kinds from Unity's longer list, with the same numbers.
    /// </summary>
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentInternal;

        // Set by the player when a touch is over a UI object; nothing is raycast here.
        internal bool pointerOverGameObject;

        // The scene's EventSystem, made if none was added.
        public static EventSystem current
        {
            get
            {
                // In Unity, current is null when the scene has none.
                if (!currentInternal)
                    currentInternal = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return currentInternal;
            }
            set { currentInternal = value; }
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        /// <summary>
        /// The pointer id is ignored here, whereas Unity checks that particular pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverGameObject;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates; }
            set { m_Delegates = value; }
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
        }

        /// <summary>
        /// Unlike Unity's EventTrigger, there are no enter or exit handlers here, so PointerEnter
        /// and PointerExit entries are never called.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerClick, eventData);
        }
    }
}
