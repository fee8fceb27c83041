// Stand-in for UnityEngine.EventSystems: not the package itself; only the members this project calls.
//
// Host-settable state:
// - EventSystem.current: the last EventSystem enabled (or set by the host); when that one is gone, the
//   first live one found.
// - eventSystem.SetPointerOverGameObject(pointerId, over): which pointers (touch fingerIds) are over UI;
//   IsPointerOverGameObject(pointerId) reads it. Initially no pointer is over UI.
// - A host delivers pointer events through EventTrigger.OnPointerUp; as in the engine, a disabled
//   trigger or one on an inactive object ignores them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public int pointerId;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem active;

        private List<int> pointersOverUI = new List<int>();

        public static EventSystem current
        {
            get
            {
                if (active == null)
                {
                    active = Object.FindObjectOfType<EventSystem>();
                }
                return active;
            }
            set
            {
                active = value;
            }
        }

        protected virtual void OnEnable()
        {
            active = this;
        }

        // Host only: marks whether the pointer (mouse -1, or a touch fingerId) is over a UI element.
        public void SetPointerOverGameObject(int pointerId, bool over)
        {
            pointersOverUI.Remove(pointerId);
            if (over)
            {
                pointersOverUI.Add(pointerId);
            }
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointersOverUI.Contains(pointerId);
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        UpdateSelected = 8,
        Select = 9,
        Deselect = 10,
        Move = 11,
        InitializePotentialDrag = 12,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15,
        Cancel = 16
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
