/*
 * Handles a ship card on the placement map: pointer events pick it up, drag it across grid cells
 * with a preview mask, and drop it. On release the ship is removed if the border check on the drop
 * cell returns true; otherwise MapCreater.mCreater is asked to place it, and the previous cell is
 * restored if placement is refused. The static ChoiceShip holds the one selected card, and
 * selection disables that card's collider. Rotation and snapping run as coroutines kept in
 * roateCor, so a new request stops the previous one first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CardShip : MonoBehaviour,IPointerClickHandler, IBeginDragHandler,  IDragHandler,  IEndDragHandler
{

	/// <summary>
	/// GetShip moves the highlight and the disabled collider from the previous selection to this
	/// card.
	/// </summary>
	public static CardShip ChoiceShip;

	public WarShip mShip;

	protected GameVector2 Origin_pos;

	protected BoxCollider Collider;

	private Coroutine roateCor;

	// Use this for initialization
	public void   InitShip (WarShip data)
	{
		mShip = data;
		Origin_pos = data.MapPos;
		gameObject.layer = LayerMask.NameToLayer("Ocean");
		Collider = gameObject.GetComponent<BoxCollider>();
		if (Collider) {
			Collider.enabled = true;
		}
		if(data.mShipObj != null)
		{
			// One "map/onepiece" block is spawned per unit of m_Length, each 10 units further back
			// along the card's forward axis and parented to the card; for example, length 3 gives
			// blocks at 0, -10 and -20.
			GameObject block = Resources.Load ("map/onepiece") as GameObject;
			for(int i = 0; i < data.m_Length; i++)
			{
				var objc = GameObject.Instantiate (block, transform.position - transform.forward * 10 * i, transform.rotation, transform);
				objc.name = "block";
			}
		}
	}


	public void OnDrag (PointerEventData eventData)
	{
		transform.position = eventData.pointerCurrentRaycast.worldPosition;

		if(MapCreater.mCreater != null)
		{
			// MapPos is updated during the drag so getShipPos returns the cells under the pointer
			// for the preview mask.
			mShip.MapPos = MapCreater.mCreater.World2Grid (eventData.pointerCurrentRaycast.worldPosition);
			Debug.Log("Drag Ship pos : " + mShip.MapPos);
			MapCreater.mCreater.ShowMaskArea (mShip.getShipPos (), true);
		}

	}

	#region TagInterface
	public void OnPointerClick (PointerEventData eventData)
	{
		Origin_pos = mShip.MapPos;
		GetShip ();
		Debug.Log ("OnPointerClick");
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		Origin_pos = mShip.MapPos;
		GetShip ();
		mShip.PutOnMap = false;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		ReleaseShip (eventData.pointerCurrentRaycast.worldPosition);
		Debug.Log ("OnEndDrag");
	}
	#endregion

	public void setColor(bool isCheck)
	{
		// Colors the currently selected card rather than this one, so GetShip sets ChoiceShip
		// before calling it and ReleaseShip calls it before clearing ChoiceShip.
		ChoiceShip.mShip.mShipObj.OnShipChecked (isCheck);
	}

	public void GetShip(){
		if (ChoiceShip != null) {
			ChoiceShip.Collider.enabled = true;
			ChoiceShip.setColor (false);
		}
		ChoiceShip = this;
		Collider.enabled = false;
		setColor (true);
	}

	public void ReleaseShip(Vector3 worldPos){

		setColor (false);

		ChoiceShip = null;
		Collider.enabled = true;

		if (MapCreater.mCreater != null) {
			MapCreater.mCreater.HideMaskArea ();

			// If the check returns true, the ship leaves the map. Otherwise, if PutDownShip
			// refuses the drop, the ship is re-added to m_Ships at Origin_pos and moved back
			// there.
			bool del = MapGrid.CheackBolder (MapCreater.mCreater.World2Grid (worldPos));

			if (del) {
				mShip.PutOnMap = false;
				MapCreater.mCreater.m_Ships.Remove (mShip);
				MapCreater.mCreater.RemoveShip(this);
			} else {
				if (!MapCreater.mCreater.PutDownShip (worldPos, mShip)) {
					mShip.PutOnMap = true;
					MapCreater.mCreater.m_Ships.Add (mShip);
					mShip.MapPos = Origin_pos;
					transform.position = MapCreater.mCreater.Grid2World (mShip.MapPos);
				}
			}
		}
	}

	public void RoateShip()
	{
		// Directions cycle through 0..3, so turning from 3 wraps to 0.
		int dir = (int)mShip.m_Direction + 1;

		if (dir > 3) {
			dir = 0;
		}

		if (roateCor != null) {
			StopCoroutine (roateCor);
		}
		roateCor =  StartCoroutine (roteAnimation ((Direction)dir));

	}

	public void SetShipDir(Direction dir)
	{
		if (roateCor != null) {
			StopCoroutine (roateCor);
		}
		roateCor =  StartCoroutine (roteAnimation (dir));
	}

	IEnumerator RoateShip(Direction from, Direction to)
	{
		Quaternion nowDIr = Quaternion.Euler(new Vector3(0, 90 * (int)from, 0));
		Quaternion ToDir = Quaternion.Euler(new Vector3(0, 90 * (int)to, 0));
		float t = 0;
		while (t <= 1f) {
			transform.rotation = Quaternion.Lerp (nowDIr, ToDir, t);
			t += Time.deltaTime * 2f;
			yield return null;
		}
		transform.rotation = ToDir;
	}

	/// <summary>
	/// Plays the visual turn first; RoateShip advances t by 2×deltaTime, so the turn lasts about
	/// the 0.5 s waited here. It then commits the new direction and asks PutDownShip to accept it
	/// at the current position. If placement is refused or no map creator exists, the old direction
	/// is restored and the model turns back.
	/// </summary>
	IEnumerator roteAnimation(Direction dir)
	{
		StartCoroutine (RoateShip (mShip.m_Direction, dir));
	
		yield return new WaitForSeconds (0.5f);

		Direction last = mShip.m_Direction;
		mShip.m_Direction = dir;

		bool roateBack = true;
		if (MapCreater.mCreater != null) {
			MapCreater.mCreater.HideMaskArea ();
			if (MapCreater.mCreater.PutDownShip (transform.position, mShip)) {
				roateBack = false;
			}
		}

		if (roateBack) {
			mShip.m_Direction = last;
			StartCoroutine (RoateShip (dir, mShip.m_Direction));
		}
	}

	public void SetShip()
	{
		if (MapCreater.mCreater != null) {
			if (roateCor != null) {
				StopCoroutine (roateCor);
			}
			// Turns from Left to the stored direction and glides to the cell's world position,
			// each over about half a second.
			roateCor =  StartCoroutine (RoateShip (Direction.Left, mShip.m_Direction));
			Vector3 pos = MapCreater.mCreater.Grid2World (mShip.MapPos);
			StartCoroutine (LerpPos (transform.position, pos));
		}
	}

	IEnumerator LerpPos( Vector3  from, Vector3 to)
	{
		float t = 0;
		while (t <= 1f) {
			transform.position = Vector3.Lerp (from, to, t);
			t += Time.deltaTime * 2f;
			yield return null;
		}
		transform.position = to;
	}
}
