/*
 * Plays the board-reveal animation by spawning a 10x10 field of GridTurnUnit tiles one at a time
 * in one of three random orders. When the sweep ends, the tiles are removed, OriginPlane is scaled
 * to cover the board, and Battle.Instance.WaitGameStart is called. CreatClose spawns a single
 * fading tile at a given cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridTurnAnime : MonoBehaviour
{
	public GameObject OriginPlane;
	public GridTurnUnit Obj_Grid;
	private List<GridTurnUnit> List_Grid = new List<GridTurnUnit>();
	private float AnimeInterval = 0.01f;

	public void CreatGrid()
	{
		StartCoroutine(_creat());
	}

	private IEnumerator _creat()
	{
		// Next(0, 3) returns 0, 1 or 2, choosing row-major, column-major or diagonal order.
		switch (TUtility.GetRandom().Next(0, 3))
		{
			case 0:{
				for (int row = 0; row < 10; row++)
				{
					for (int column = 0; column < 10; column++)
					{
						var unit = Instantiate(Obj_Grid, transform);
						// Cells are 10 units apart, with row along x and column along z.
						unit.transform.localPosition = new Vector3(10 * row, 0, column * 10);
						unit.Open();
						List_Grid.Add(unit);
						yield return new WaitForSeconds(AnimeInterval);
					}
				}
				break;
			}
			case 1:{
				for (int row = 0; row < 10; row++)
				{
					for (int column = 0; column < 10; column++)
					{
						var unit = Instantiate(Obj_Grid, transform);
						unit.transform.localPosition = new Vector3(10 * column, 0, row * 10);
						unit.Open();
						List_Grid.Add(unit);
						yield return new WaitForSeconds(AnimeInterval);
					}
				}
				break;
			}
			case 2:{
				// The first pass fills the diagonals where row+column = i for i 0..9 (55 cells);
				// e.g. i=2 gives (0,2), (1,1), (2,0). The second pass fills the diagonals where
				// the sum is 9+i for i 1..9 (45 cells), completing all 100.
				for (int i = 0; i < 10; i++)
				{
					for (int n = i; n >= 0; n--)
					{
						var row = i - n;
						var column = n;
						var unit = Instantiate(Obj_Grid, transform);
						unit.transform.localPosition = new Vector3(10 * row, 0, column * 10);
						unit.Open();
						List_Grid.Add(unit);
						yield return new WaitForSeconds(AnimeInterval);
					}
				}
				for (int i = 1; i < 10; i++)
				{
					for (int n = 0; n <= 9 - i; n++)
					{
						var row = 9 - n;
						var column = n + i;
						var unit = Instantiate(Obj_Grid, transform);
						unit.transform.localPosition = new Vector3(10 * column, 0, row * 10);
						unit.Open();
						List_Grid.Add(unit);
						yield return new WaitForSeconds(AnimeInterval);
					}
				}
				break;
			}
		}

		// A short pause lets the last tiles finish their 0.1 s tween before they are cleared.
		yield return new WaitForSeconds(0.2f);
		ClearGrid();
		OriginPlane.transform.localScale = new Vector3(10, 1, 10);

		Battle.Instance.WaitGameStart();
	}

	public void ClearGrid()
	{
		// The child count is read once and child 0 is destroyed each time, because
		// DestroyImmediate shifts the remaining children down.
		for (int i = transform.childCount, n = 0; n < i; n++)
		{
			if (transform.GetChild(0) != null) DestroyImmediate(transform.GetChild(0).gameObject);
		}
		List_Grid.Clear();
	}

	public void CreatClose(GameVector2 v2)
	{
		// This tile is not added to List_Grid, so only ClearGrid's pass over the children removes
		// it.
		var unit = Instantiate(Obj_Grid, transform);
		unit.transform.localPosition = new Vector3(10 * v2.X, 0, v2.Y * 10);
		unit.Close();
	}
}
