/*
 * Sorts the battle item cards by data id and fans them out around a central slot, stepping 80
 * units sideways and 5 degrees of tilt per card.
 */
using UnityEngine;

public class BattleItemRoot : MonoBehaviour
{
    public System.Collections.Generic.List<Part_BattleItem> List_Item = new System.Collections.Generic.List<Part_BattleItem>();

    bool IsShow;
    public void InitPos()
    {
        List_Item.Sort((Part_BattleItem x, Part_BattleItem y) => { return x.m_Data.id - y.m_Data.id; });

        // The central slot is ceil(n/2) - 1. Five cards give 2, so x runs from -160 to 160; four
        // cards give 1, so x runs from -80 to 160.
        int Addint = List_Item.Count / 2;
        if (List_Item.Count % 2 != 0)
            Addint++;
        Addint--;
        for (int i = 0; i < List_Item.Count; ++i)
        {
            List_Item[i].Index = i;

            List_Item[i].transform.SetSiblingIndex(i);
            List_Item[i].transform.localPosition = new Vector3(80 * (i - Addint), 0f, 0f);
            List_Item[i].transform.localEulerAngles = new Vector3(0f, 0f, -5 * (i - Addint));
        }
    }
}
