// Stand-in for the Unity engine: pointer events (UnityEngine.EventSystems); the player's click and drag commands send them.
namespace UnityEngine.EventSystems;

public abstract class UIBehaviour : MonoBehaviour { }

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

public struct RaycastResult
{
    public GameObject gameObject;
    public Vector3 worldPosition;
}

public class PointerEventData
{
    /// <summary>Here the world point's (x, z), as no screen is drawn.</summary>
    public Vector2 position;
    public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
}
