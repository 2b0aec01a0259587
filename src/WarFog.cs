using UnityEngine;

/// <summary>
/// Marker that Razor.BattleGrid looks up in its parent.
/// </summary>
public class WarFog : MonoBehaviour
{
}
