using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The PVE opponent. It keeps no state: each shot is chosen from the player's board as it stands.
/// </summary>
public class AI
{
    static readonly AI m_AI = new AI();
    public static AI Instence { get { return m_AI; } }

    /// <summary>
    /// Fires beside the hits on a ship still afloat (along their line once there are two), else at a random unshot cell.
    /// </summary>
    public void DoNextStep()
    {
        GameMap map = Battle.Instance.m_GameMap;
        List<GameVector2> cells = new List<GameVector2>();
        foreach (WarShip ship in map.m_Ships)
        {
            if (ship.IsDestroy) continue;
            List<GameVector2> hits = new List<GameVector2>();
            foreach (WarShip.locationState loc in ship.AllLocation)
            {
                if (loc.IsDestroy) hits.Add(loc.pos);
            }
            foreach (GameVector2 hit in hits)
            {
                for (int d = 0; d < 4; d++)
                {
                    GameVector2 cell = GameVector2.GetBodyPos(hit, 1, (Direction)d);
                    bool line = hits.Count < 2 || (hits[0].X == hits[1].X ? cell.X == hit.X : cell.Y == hit.Y);
                    if (line && !MapGrid.CheackBolder(cell) && !map.IsShot(cell) && !cells.Contains(cell)) cells.Add(cell);
                }
            }
        }
        if (cells.Count == 0)
        {
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    if (!map.IsShot(new GameVector2(x, y))) cells.Add(new GameVector2(x, y));
                }
            }
        }
        if (cells.Count == 0) return;

        GameVector2 target = cells[TUtility.GetRandom().Next(cells.Count)];
        Debug.Log("AI fires at " + target);
        Battle.Instance.DamageBlock(map, target);
    }
}
