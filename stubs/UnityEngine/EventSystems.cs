// Stand-in for the Unity engine: pointer events (UnityEngine.EventSystems); the player's click and drag commands send them.
namespace UnityEngine.EventSystems;

public abstract class UIBehaviour : MonoBehaviour { }

public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

public struct RaycastResult
{
    public Vector3 worldPosition;
}

public class PointerEventData
{
    public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
}
