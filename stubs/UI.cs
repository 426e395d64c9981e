// Stand-in for Unity's UI package (Image, Button, events, EventTrigger) and TextMeshPro's text:
// components that keep their values and draw nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<System.Action> listeners = new List<System.Action>();
        public void AddListener(System.Action call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(call => call());
    }

    public class UnityEvent<T>
    {
        readonly List<System.Action<T>> listeners = new List<System.Action<T>>();
        public void AddListener(System.Action<T> call) => listeners.Add(call);
        public void Invoke(T arg) => listeners.ForEach(call => call(arg));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        static GameObject selected;
        public Events.UnityEvent onClick = new Events.UnityEvent();

        /// <summary>Selects this button; as the event system does, a newly selected object's EventTrigger gets Select.</summary>
        public void Select()
        {
            if (selected == gameObject) return;
            selected = gameObject;
            // Only EventTrigger Select entries hear the selection in this stub; Unity's event
            // system also sends a deselect to the object selected before, which this stub does
            // not.
            foreach (var entry in GetComponent<EventTrigger>()?.triggers ?? new List<EventTrigger.Entry>())
                if (entry.eventID == EventTriggerType.Select) entry.callback.Invoke(new BaseEventData());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { Select }

    public class BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
