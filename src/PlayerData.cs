/*
 * Holds a player's name and head icon and serializes them to JSON through JsonUtility.
 */
using UnityEngine;

public class PlayerData{
	public string Name;
	public Sprite IconHead;

	public PlayerData()
	{
		
	}

	public string SaveToString()
	{
		return JsonUtility.ToJson (this);
	} 
}
