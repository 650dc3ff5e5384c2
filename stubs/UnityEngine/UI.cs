// Stand-in for Unity's UI and event system: only the members that the scripts, the example and the
// tests call. The host calls the pointer handlers itself.
namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}
	
	public class Text : MonoBehaviour
	{
		public string text;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}
	
	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
	
	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
