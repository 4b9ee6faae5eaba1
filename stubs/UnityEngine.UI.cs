// Stand-in for the Unity engine's UI (UnityEngine.UI), event system (UnityEngine.EventSystems)
// and events (UnityEngine.Events): only the members that the game's scripts and the example call.
// Nothing is drawn; the example delivers the player's taps, drags and presses.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// This does nothing here, while Unity's SetNativeSize resizes the RectTransform to the
        /// sprite's own size.
        /// </summary>
        public void SetNativeSize() { }
    }

    /// <summary>value and size are held within 0..1.</summary>
    public class Scrollbar : Behaviour
    {
        private float barValue, barSize;
        public float value { get => barValue; set => barValue = Math.Clamp(value, 0f, 1f); }
        public float size { get => barSize; set => barSize = Math.Clamp(value, 0f, 1f); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    /// <summary>
    /// Unity builds PointerEventData from an EventSystem. This one has a parameterless constructor
    /// and holds only position.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public Events.UnityEvent<BaseEventData> callback = new Events.UnityEvent<BaseEventData>();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerDown) entry.callback.Invoke(eventData);
            }
        }
    }
}
