using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The component on each battle item model: strikes its area, or the cells a peer sent.
/// </summary>
public class AirStrikeItem : MonoBehaviour, IIteamBase
{
    protected List<GameVector2> m_Struck = new List<GameVector2>();
    protected List<GameVector2> m_Area;

    public bool ReleaseItem(ItemData item, GameVector2 cell, GameMap board, List<GameVector2> attPos)
    {
        m_Struck.Clear();
        m_Area = attPos.Count > 0 ? attPos : GameMap.ItemArea(item, cell);
        int down = 0;
        foreach (GameVector2 pos in m_Area)
        {
            if (MapGrid.CheackBolder(pos) || board.IsShot(pos) || m_Struck.Contains(pos)) continue;
            if (board.IsAirDefence(pos)) down++;
            else m_Struck.Add(pos);
        }
        // Planes shot down over a fully guarded area are still an item used: it strikes nothing.
        if (m_Struck.Count == 0 && down == 0)
        {
            Debug.Log("Item " + item.id + " at " + cell + ": nothing to strike");
            Destroy(gameObject);
            return false;
        }

        BattleAudioEffects audio = BattleAudioEffects.Instance;
        if (down > 0)
        {
            audio.AirDefenceSound();
            audio.ShotDownPlaneSound();
            Debug.Log("Anti-air shot down " + down + " planes of item " + item.id);
        }
        audio.PlaneAttactSound();
        if (board == Battle.Instance.m_GameMap) audio.DetectSound();
        switch (item.type)
        {
            case 1: audio.FighterAttactSound(); break;
            case 2: audio.TorpedoFighterAttactSound(); break;
            case 3: audio.BoombFighterAttactSound(); break;
            case 4: Battle.Instance.GameCamera.NuclearBoomb(); break;
        }

        Debug.Log("Item " + item.id + " strikes " + m_Struck.Count + " cells from " + cell);
        bool hit = false;
        foreach (GameVector2 pos in m_Struck)
        {
            board.DamageBlock(pos);
            hit |= board.ShowStrike(pos);
        }
        StartCoroutine(EndAction(hit));
        return true;
    }

    /// <summary>
    /// Ends the action as a landed shell does, once Battle.SkillRelease has returned.
    /// </summary>
    IEnumerator EndAction(bool hit)
    {
        yield return new WaitForSeconds(1f);
        Battle.Instance.NextStep(!hit);
        Destroy(gameObject);
    }

    /// <summary>
    /// Hands on the whole area, so the receiving game works out the shot-down from its own pieces.
    /// </summary>
    public void CheckAttackPos(ref List<GameVector2> list)
    {
        foreach (GameVector2 pos in m_Area)
        {
            if (!list.Contains(pos)) list.Add(pos);
        }
    }
}
