// A stand-in for the Unity engine: UI placeholders that keep state only, and the event system's types.
// Finding what lies under the pointer and raising the events is the host's work.
namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour {
		public Color color = Color.white;
	}
}

// Room.cs names this namespace; nothing in it is called, and a namespace exists only through a type.
namespace UnityEngine.Events {
	internal static class Namespace {
	}
}

namespace UnityEngine.EventSystems {
	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler {
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler {
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerEnterHandler {
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler {
		void OnPointerExit(PointerEventData eventData);
	}

	public struct RaycastResult {
		public GameObject gameObject;

		public bool isValid {
			get { return gameObject != null; }
		}
	}

	public class PointerEventData {
		public enum InputButton {
			Left,
			Right,
			Middle
		}

		public InputButton button;
		public Vector2 position;
		public RaycastResult pointerCurrentRaycast;
	}
}
