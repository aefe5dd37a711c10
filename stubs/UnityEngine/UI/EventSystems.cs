// Stand-in for Unity (UnityEngine.EventSystems), written for this project from the scripts' calls.
namespace UnityEngine.EventSystems
{
    // Base of the UI components; Unity's UIBehaviour also lives in this namespace.
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData { }

    // A finger's event: delta is how far it moved since the last one (screen units).
    public class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
