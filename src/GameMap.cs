using System.Collections.Generic;
using UnityEngine;
using P2PBattle.Public;
using Utility;

/// <summary>
/// A battle board: one side's ships, the cells shot at and the columns its anti-air pieces guard.
/// </summary>
public class GameMap : MapGrid
{
    protected bool m_Self;
    protected List<GameVector2> m_Shot = new List<GameVector2>();
    protected List<int> m_Guarded = new List<int>();
    protected List<WarShip> m_Sunk = new List<WarShip>();

    public void GameInital(List<InGameShip> ships, bool self)
    {
        m_Self = self;
        m_Ships.Clear();
        foreach (InGameShip data in ships)
        {
            WarShip ship = new WarShip(data, self);
            if (ship.AllLocation == null) continue;
            GameObject obj = Instantiate(GameData.DataManger.GetShipObj(data.ShipID), Grid2World(ship.MapPos), Quaternion.Euler(new Vector3(0, 90 * data.Direction, 0)), transform);
            ship.mShipObj = obj.GetComponent<HullObject>();
            // The enemy's hulls stay hidden until sunk.
            if (!self) ship.mShipObj.Updatewireframe(false, 0);
            m_Ships.Add(ship);
        }
        Debug.Log(BoardName + ": " + m_Ships.Count + " ships");
    }

    /// <summary>
    /// Each piece sits at row -1 and guards columns ItemPos.X and ItemPos.X + 1 of this board.
    /// </summary>
    public void MapItemInital(List<InGameItem> items, GameMap other)
    {
        foreach (InGameItem item in items)
        {
            GameVector2 pos = new GameVector2(item.ItemPos._X, item.ItemPos._Y);
            Instantiate(GameData.DataManger.GetItemObj(item.ItemID), Grid2World(pos), Quaternion.identity, transform);
            m_Guarded.Add(pos.X);
            m_Guarded.Add(pos.X + 1);
            Debug.Log(BoardName + ": anti-air guards columns " + pos.X + " and " + (pos.X + 1));
        }
    }

    string BoardName
    {
        get { return m_Self ? "Player board" : "Enemy board"; }
    }

    public bool IsShot(GameVector2 pos)
    {
        return m_Shot.Contains(pos);
    }

    public bool IsAirDefence(GameVector2 pos)
    {
        return m_Guarded.Contains(pos.X);
    }

    public bool DamageBlock(GameVector2 pos)
    {
        if (CheackBolder(pos) || IsShot(pos)) return false;
        m_Shot.Add(pos);
        foreach (WarShip ship in m_Ships)
        {
            if (ship.TackeDamagePoint(pos)) break;
        }
        return true;
    }

    /// <summary>
    /// A shell has landed: the turn stays after a hit and passes after a miss.
    /// </summary>
    public void BulletColider(GameVector2 pos)
    {
        Battle.Instance.NextStep(!ShowStrike(pos));
    }

    /// <summary>
    /// Effects and sounds of a strike on a cell shot at; true when it is on a ship.
    /// </summary>
    public bool ShowStrike(GameVector2 pos)
    {
        WarShip ship = m_Ships.Find(s => s.CheackPosOnShip(pos));
        string state = "miss";
        if (ship != null)
        {
            state = "hit";
            BattleAudioEffects.Instance.HitedSound();
            ship.mShipObj.ShipBehavior(EShipState.E_BeHit);
            if (ship.IsDestroy && !m_Sunk.Contains(ship))
            {
                state = "sunk";
                m_Sunk.Add(ship);
                ship.mShipObj.ShipBehavior(EShipState.E_Destory);
                if (!m_Self) BattleAudioEffects.Instance.DestoryEnemySound();
            }
        }
        if (!m_Self) Battle.Instance.m_GridTurn.CreatClose(pos);
        Debug.Log(BoardName + " " + pos + ": " + state);
        return ship != null;
    }

    public WarShip GetAliveShip()
    {
        return m_Ships.Find(s => !s.IsDestroy);
    }

    public int GetLastShipCount()
    {
        return m_Ships.FindAll(s => !s.IsDestroy).Count;
    }

    public int GetLastShipPos()
    {
        int last = 0;
        foreach (WarShip ship in m_Ships)
        {
            last += ship.LastPos;
        }
        return last;
    }

    public bool CheackShipAllCrush()
    {
        return GetLastShipCount() == 0;
    }

    /// <summary>
    /// Aim preview of one cell, red when it was shot before.
    /// </summary>
    public void SetMask(GameVector2 pos)
    {
        ShowMaskArea(new List<GameVector2> { pos }, !IsShot(pos));
    }

    /// <summary>
    /// The item's row x column cells back from the cell toward index 0, pinned as Battle.SkillRelease pins them.
    /// </summary>
    public static List<GameVector2> ItemArea(ItemData item, GameVector2 pos)
    {
        if (item.row >= 10) pos.X = 9;
        if (item.column >= 10) pos.Y = 9;
        List<GameVector2> list = new List<GameVector2>();
        for (int i = 0; i < item.row; i++)
        {
            for (int j = 0; j < item.column; j++)
            {
                list.Add(new GameVector2(pos.X - i, pos.Y - j));
            }
        }
        return list;
    }
}
