/*
 * Makes an item button a drag source. While dragging, it shows the item's area on the enemy map at
 * the cell under the pointer, tinted by whether the item can be used now. On release it tries to
 * use the item at that cell. A successful SkillRelease takes the item's expend from BattleWin's
 * power and rechecks every item button's mask, so items that are now too costly are covered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// An item button of BattleWin, dragged onto the enemy board to use the item.
/// </summary>
public class Part_BattleItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ItemData m_Data;
    public int Index;
    public BattleWin FatherWin;

    public Text Label_Expend;
    public GameObject Obj_Mask;

    public void Init(ItemData data)
    {
        m_Data = data;
        gameObject.name = "BattleItem_" + data.id;
        Label_Expend.text = data.expend.ToString();
        CheckMaskState();
    }

    public void CheckMaskState()
    {
        // The mask shows only while power is below the cost; 30 power against an expend of 30
        // leaves the button uncovered.
        Obj_Mask.SetActive(FatherWin.BattlePower < m_Data.expend);
    }

    bool Usable()
    {
        return Battle.Instance.IsSelfRound && Battle.Instance.motions > 0 && FatherWin.BattlePower >= m_Data.expend;
    }

    GameVector2 Cell(PointerEventData eventData)
    {
        return Battle.Instance.e_GameMap.World2Grid(eventData.pointerCurrentRaycast.worldPosition);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Beginning a drag shows the area at once instead of waiting for the first move.
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Battle.Instance.e_GameMap.ShowMaskArea(GameMap.ItemArea(m_Data, Cell(eventData)), Usable());
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Battle battle = Battle.Instance;
        battle.e_GameMap.HideMaskArea();
        GameVector2 cell = Cell(eventData);
        // Checks run in this order and only the first failing one is logged; a cell for which
        // CheackBolder is true is refused before power is checked.
        if (!battle.IsSelfRound || battle.motions <= 0)
        {
            Debug.Log(gameObject.name + ": not your turn");
        }
        else if (MapGrid.CheackBolder(cell))
        {
            Debug.Log(gameObject.name + ": drop it on the enemy board");
        }
        else if (FatherWin.BattlePower < m_Data.expend)
        {
            Debug.Log(gameObject.name + ": not enough power");
        }
        else if (battle.SkillRelease(battle.e_GameMap, m_Data, cell, new List<GameVector2>()))
        {
            FatherWin.PowerUpdate(m_Data.expend);
            foreach (Part_BattleItem item in FatherWin.List_Item)
            {
                item.CheckMaskState();
            }
        }
    }
}
