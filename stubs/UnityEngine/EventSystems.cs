// Stand-in for Unity's UnityEngine.EventSystems (not the real engine): the pointer handler interfaces this project's callers implement.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public class PointerEventData { }
}
