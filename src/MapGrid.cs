using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of both boards: the 10 x 10 bounds and the mask markers shown over cells.
/// </summary>
public class MapGrid : Razor.BattleGrid
{
    public GameObject Obj_Mask;
    public List<WarShip> m_Ships = new List<WarShip>();

    protected List<GameObject> m_Masks = new List<GameObject>();

    public static bool CheackBolder(GameVector2 pos)
    {
        return pos.X < 0 || pos.Y < 0 || pos.X >= 10 || pos.Y >= 10;
    }

    /// <summary>
    /// Markers are reused; green for an available area, red for a refused one.
    /// </summary>
    public void ShowMaskArea(List<GameVector2> cells, bool available)
    {
        int n = 0;
        foreach (GameVector2 cell in cells)
        {
            if (CheackBolder(cell)) continue;
            if (n == m_Masks.Count) m_Masks.Add(Instantiate(Obj_Mask, transform));
            GameObject mask = m_Masks[n++];
            mask.transform.position = Grid2World(cell);
            mask.SetActive(true);
            SpriteRenderer sr = mask.GetComponent<SpriteRenderer>();
            if (sr != null) sr.color = available ? new Color(0, 1, 0, 0.5f) : new Color(1, 0, 0, 0.5f);
        }
        for (; n < m_Masks.Count; n++)
        {
            m_Masks[n].SetActive(false);
        }
    }

    public void HideMaskArea()
    {
        foreach (GameObject mask in m_Masks)
        {
            mask.SetActive(false);
        }
    }
}
