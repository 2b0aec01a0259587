/*
 * Holds player save state that serializes to JSON via JsonUtility; the constructor sets money to
 * 300 and zeroes the PvP count, the ad flag and the three long values.
 */
using UnityEngine;

[System.Serializable]
public class GameSave{
	[SerializeField]
	public int MONEY = 300;
	[SerializeField]
	public int PVP_NUM = 0;
	[SerializeField]
	public bool REMOVE_ADS = false;

	public long  LB_PVE;
	public long LB_PVP;
	public long LB_ERASER;

	public  GameSave() {
		MONEY = 300;
		PVP_NUM = 0;
		REMOVE_ADS = false;

		LB_PVE = 0;
		LB_PVP = 0;
		LB_ERASER = 0;
	}

	public string SaveToString() {
		return JsonUtility.ToJson (this);
	}
}
