// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): Text, the
// pointer handler interfaces and EventSystem, whose pointers on the UI the host sets.
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

	public class EventSystem : MonoBehaviour {
		public HashSet<int> pointersOnUI = new HashSet<int>();
		public static EventSystem current => FindObjectOfType<EventSystem>();
		public bool IsPointerOverGameObject(int pointerId) => pointersOnUI.Contains(pointerId);
	}
}
