/*
 * Implements a draggable, clickable marker owned by an ICreatItem manager. Init records the owner,
 * id and grid cell, and adds a box collider so pointer events can hit the marker. Dragging moves
 * it to the raycast point, ending a drag puts it on the "Ocean" layer, and a click destroys it and
 * reports the removal to the owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CardItem : MonoBehaviour,  IBeginDragHandler, IDragHandler,  IEndDragHandler,IPointerClickHandler
{
	protected ICreatItem mManger;
	public int ID;
	public GameVector2 blockPos;

	public void Init(ICreatItem mang, int id, GameVector2 pos)
	{
		ID = id;
		mManger = mang;
		blockPos = pos;
		BoxCollider box = gameObject.AddComponent<BoxCollider> ();
		box.size = new Vector3 (10f, 10f, 10f);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		Debug.Log("Item Drage");
		transform.position = eventData.pointerPressRaycast.worldPosition;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Debug.Log("Item Drage" + eventData.pointerPressRaycast.worldPosition );
		transform.position = eventData.pointerCurrentRaycast.worldPosition;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		gameObject.layer = LayerMask.NameToLayer("Ocean");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// For CreatAirdefenceItem as owner, RemoveItem drops the card from its list and refunds
		// the price.
		Destroy (gameObject);
		mManger.RemoveItem (this);
	}
}
