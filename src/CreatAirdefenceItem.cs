/*
 * Acts as a shop source for air-defence items. Dragging it shows a two-column preview band, and
 * releasing it places a new CardItem in that column and deducts the price from
 * MapCreater.BeforMoney. At most CreatCount items are allowed, CreatedItem also supplies the
 * spacing rule, and RemoveItem refunds the price. In Start the object registers with the map
 * creator and reads the price from the item data for ItemID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class CreatAirdefenceItem : MonoBehaviour, ICreatItem, IBeginDragHandler, IDragHandler,  IEndDragHandler
{
	protected Vector3 startPos;
	protected TextMesh LastCountText;


	/// <summary>
	/// Used both for the price lookup and for the "Ammo/" prefab path.
	/// </summary>
	protected int ItemID = 2008;

	public List<CardItem> CreatedItem = new List<CardItem>();

	public int CreatCount = 3;

	protected int Needgolden = 1000;

	private void Start()
	{
		startPos = transform.position;

		if(MapCreater.mCreater != null)
		{
			MapCreater.mCreater.AirdefenceCreaters = this;
		}

		Transform num = transform.Find ("LastNum");
		if (num != null) {
			LastCountText = num.gameObject.GetComponent<TextMesh> ();
			UpdateText ();
		}

		Transform price = transform.Find ("price");
		if (price != null) {
			ItemData data = GameData.DataManger.GetItemData (ItemID);
			Needgolden = data.golden;
			price.gameObject.GetComponent<TextMesh> ().text = data.golden.ToString();
		}
	}

	private void UpdateText()
	{
		int last = CreatCount - CreatedItem.Count;
		if(LastCountText != null)
		{
			// For example, one placed item out of 3 shows "2/3".
			LastCountText.text = last + "/" + CreatCount;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		gameObject.layer = 0;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// With no items left or too little money nothing is placed; OnDrag skips moving in the
		// same case, so the icon has stayed put.
		if (CreatCount <= CreatedItem.Count || MapCreater.BeforMoney < Needgolden) {
			return;
		}

		MapCreater.mCreater.HideMaskArea ();
		gameObject.layer = LayerMask.NameToLayer ("Ocean");

		StartCoroutine (LerpPos (transform.position, startPos));
		PutOnMap ();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (CreatCount <= CreatedItem.Count || MapCreater.BeforMoney < Needgolden) {
			return;
		}
		UpdatePos (eventData.pointerCurrentRaycast.worldPosition);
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


	public void UpdatePos(Vector3 wPos)
	{
		transform.position = wPos;
		List<GameVector2> poss = new List<GameVector2>();

		GameVector2 pos = MapCreater.mCreater.World2Grid (wPos);

		// Previews all ten rows of columns X and X+1, which is 20 cells; for X=4 that is columns 4
		// and 5.
		for (int i = 0; i < 10; i++) {
			GameVector2 lastPos = new GameVector2 (pos.X, i);
			poss.Add (lastPos);
		}

		for (int i = 0; i < 10; i++) {
			GameVector2 lastPos = new GameVector2 (pos.X + 1, i);
			poss.Add (lastPos);
		}

		MapCreater.mCreater.ShowMaskArea (poss, CheackAvailable (pos));
	}

	bool CheackAvailable(GameVector2 pos)
	{
		// Both columns must lie in 0..9, so X can range 0..8, and every existing item must be at
		// least 2 columns away; with an item at column 3, columns 2 to 4 are rejected while 1 and
		// 5 pass.
		if (pos.X < 0 || pos.X >= 10 || pos.X + 1 < 0 || pos.X + 1 >= 10) {
			return false;
		}

		foreach (var item in CreatedItem) {
			if (Mathf.Abs (pos.X - item.blockPos.X) < 2) {
				return false;
			}
		}
		return true;
	}

	public bool PutOnMap()
	{
		GameVector2 pos = MapCreater.mCreater.World2Grid (transform.position);
		bool isCreat = CheackAvailable (pos);

		// The placed item is given row -1, outside the ten previewed rows.
		pos = new GameVector2 (pos.X , -1);

		if (isCreat) {
			GameObject prefab = Resources.Load ("Ammo/" + ItemID) as GameObject;
			GameObject obj = Instantiate (prefab);
			CardItem card = obj.AddComponent<CardItem> ();
			card.Init (this, ItemID, pos);
			CreatedItem.Add (card);
			card.transform.position = MapCreater.mCreater.Grid2World (pos);
			card.gameObject.layer = LayerMask.NameToLayer ("Ocean");
			MapCreater.BeforMoney -= Needgolden;
		}

		UpdateText ();
		return isCreat;
	}

	/// <summary>
	/// Adopts an existing card without charging for it, but only if the spacing rule passes.
	/// </summary>
	public bool PutOnMap(CardItem item)
	{
		bool isCreat = CheackAvailable (item.blockPos);
		if (isCreat) {
			CreatedItem.Add (item);
		}
		UpdateText ();
		return isCreat;
	}

	public void RemoveItem(CardItem item)
	{
		if (CreatedItem.Contains (item)) {
			CreatedItem.Remove (item);
		}

		// Each removal refunds Needgolden.
		MapCreater.BeforMoney += Needgolden;
		UpdateText ();
	}

	/// <summary>
	/// Matches only an item at exactly this cell, and placed items carry row -1.
	/// </summary>
	public bool CheackItemMask(GameVector2 pos)
	{
		foreach (var item in CreatedItem) {
			if (pos == item.blockPos) {
				return true;
			}
		}
		return false;
	}

	public List<CardItem> GetAllItems()
	{
		return CreatedItem;
	}
}
