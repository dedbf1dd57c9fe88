// Stand-in for the Unity engine (written here, not Unity's code): the UI components, the event
// system and UnityEvent, with only the members the game calls. There is no UI raycaster.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // A Button whose enabled is false still fires here. Unity's also needs the component
            // enabled and the left pointer button.
            if (interactable && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// The value is neither clamped nor announced. Unity keeps a Slider's value within its
        /// minimum and maximum and raises onValueChanged.
        /// </summary>
        public float value;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public bool useGraphicAlpha = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        /// <summary>Always false: the stand-in has no UI raycaster.</summary>
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData) => Raise(EventTriggerType.PointerDown, eventData);

        public void OnPointerUp(PointerEventData eventData) => Raise(EventTriggerType.PointerUp, eventData);

        void Raise(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}
