/*
 * Holds per-battle statistics for both sides, with index 0 for the local player and 1 for the
 * enemy. Battle fills in clicks, hits, rounds and item costs during play. GameOver then records
 * the result, counts ships destroyed and works out each side's gold reward, adding the local
 * reward to the money stat.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战损统计
/// </summary>
public class CombatStatis
{
    /// <summary>
    /// Reward multiplier indexed by Battle.m_GameType: 500 at index 0 (PVP/P2P) and 200 at index 1
    /// (PVE).
    /// </summary>
    protected static int[] SCALEARS = new int[2] { 500, 200 };

    public bool Win;
    public float StartTime;
    public float EndTime;

    public int Rounds = 1;
    public Statis[] BattleStatis = new Statis[2];

    public class Statis
    {
        public int ClickCount;
        public int HitCount;
        public int EnergyCost;
        public int GoldenCost;

        public int BattleGolden;
        public int DestroyShip;

        public List<int> UsedItem = new List<int>();

        public float hitproportion
        {
            get
            {
                // With no clicks the ratio is 0 rather than a division by zero; 3 hits in 4 clicks
                // gives 0.75.
                if (ClickCount <= 0) return 0f;
                return (HitCount * 1f) / ClickCount;
            }
        }

        public void UseItem(ItemData skill)
        {
            UsedItem.Add(skill.id);
            EnergyCost += skill.expend;
            GoldenCost += skill.golden;
        }
    }

    public static bool PassTicket = true;

    public CombatStatis()
    {
        Rounds = 1;
        BattleStatis[0] = new Statis();
        BattleStatis[1] = new Statis();
    }

    public void GameOver(bool win)
    {
        Win = win;

        EndTime = Time.realtimeSinceStartup;

        // 计算战斗胜利金币的奖励

        int Scale = SCALEARS[(int)Battle.m_GameType];
        // Ships destroyed is 10 minus the ships left on the opponent's map.
        BattleStatis[0].DestroyShip = 10 - Battle.Instance.e_GameMap.GetLastShipCount();
        BattleStatis[1].DestroyShip = 10 - Battle.Instance.m_GameMap.GetLastShipCount();

        // 2016-01-26 修正作弊问题 -- 金币计算更改
        BattleStatis[0].BattleGolden = win
            ? Scale * Battle.Instance.m_GameMap.GetLastShipPos()
            : (int)(BattleStatis[1].GoldenCost * 0.5f);
        // The winner earns Scale times its own map's GetLastShipPos, and the loser gets half the
        // gold the winner spent on items. A PVE win with GetLastShipPos 3 gives the local side 600
        // and the enemy half of the local GoldenCost.
        BattleStatis[1].BattleGolden = win
            ? (int)(BattleStatis[0].GoldenCost * 0.5f)
            : Scale * Battle.Instance.e_GameMap.GetLastShipPos();

        GameStats.Instance.SetStateValue(GameStats.E_Stats.IN_Money, BattleStatis[0].BattleGolden);
        GameStats.Instance.SetStateValue(GameStats.E_Stats.IN_PVPNum, 0);
    }

    public float GameTime
    {
        get
        {
            return EndTime - StartTime;
        }
    }

    public float CombatProcess()
    {
        float pr = Battle.Instance.e_GameMap.GetLastShipPos();
        float pm = Battle.Instance.m_GameMap.GetLastShipPos();
        if (pr == 0 && pm == 0)
        {
            pr = 20f;
            pm = 20f;
        }
        // Gives the local side's share: enemy 2 and local 6 gives 0.75. When both are zero they
        // count as 20 each, which gives 0.5.
        return pm / (pr + pm);
    }
}
