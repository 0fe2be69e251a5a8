// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer events sent to a
// GameObject's handlers, and an EventTrigger for pointer down and up.
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

		/// <summary>Sends the event to each active handler on the target; true when one took it.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var taken = false;
			foreach (var c in target.GetComponents<T>())
				if (!(c is Behaviour b) || b.isActiveAndEnabled)
				{
					// A handler's exception reaches the caller here; Unity's Execute catches and
					// logs it for each handler.
					functor(c, eventData);
					taken = true;
				}
			return taken;
		}
	}

	/// <summary>
	/// Unity's EventTrigger holds a list of entries, one per event type; this one has only two
	/// events, for pointer down and pointer up.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public UnityEvent pointerDown;
		public UnityEvent pointerUp;

		public void OnPointerDown(PointerEventData eventData) { pointerDown.Invoke(); }
		public void OnPointerUp(PointerEventData eventData) { pointerUp.Invoke(); }
	}
}
