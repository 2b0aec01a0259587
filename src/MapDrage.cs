/*
 * Turns pointer events on a board into Battle calls for the cell under the pointer, each gated by
 * the static Motioned flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer input on the enemy board, handed to Battle while the player may act.
/// </summary>
public class MapDrage : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Because the flag is static, one value gates every MapDrage at once; Awake resets it to
    /// false.
    /// </summary>
    public static bool Motioned;

    public GameMap m_Map;

    void Awake()
    {
        Motioned = false;
        // Falls back to a GameMap on the same object when none was assigned.
        if (m_Map == null) m_Map = GetComponent<GameMap>();
    }

    GameVector2 Cell(PointerEventData eventData)
    {
        return m_Map.World2Grid(eventData.pointerCurrentRaycast.worldPosition);
    }

    bool CanAct()
    {
        // Only a release or a click reports the wait; a press or drag out of turn is ignored
        // without a log.
        if (!Motioned) Debug.Log("Wait for your turn");
        return Motioned;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Motioned) Battle.Instance.PointerDown(m_Map, Cell(eventData));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Motioned) Battle.Instance.Drage(m_Map, Cell(eventData));
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Motioned) Battle.Instance.Drage(m_Map, Cell(eventData));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (CanAct()) Battle.Instance.DrageUp(m_Map, Cell(eventData));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CanAct()) Battle.Instance.Click(m_Map, Cell(eventData));
    }
}
