/*
 * Models one ship on the 10 by 10 battle grid. A head cell, a direction and a length expand into
 * one locationState per occupied cell, and each cell tracks whether it has been hit. The MapPos
 * setter rebuilds that cell array, so m_Length and m_Direction must be set before MapPos is
 * assigned, as the constructors do. Placement checks test cells against the board edge and against
 * other ships' nearby cells. TackeDamagePoint marks hits and reacts when an enemy ship's last cell
 * falls.
 */
using UnityEngine;
using WarGame;
using P2PBattle.Public;
/// <summary>
/// 戦艦のデータ。
/// </summary>
public class WarShip
{
    public int ID;
    public Direction m_Direction = Direction.Down;
    //全体の座標
    public locationState[] AllLocation;
    protected GameVector2 HeadPos;
    //ハル
    public int m_Length;
    public bool PutOnMap;
    [HideInInspector]
    public HullObject mShipObj;

    public WarShip(GameVector2 location, int length, Direction Direction, bool _self)
    {
        this.m_Direction = Direction;
        this.m_Length = length;
        this.MapPos = location;
        isSelf = _self;
    }

    /// <summary>
    /// This constructor leaves AllLocation null until MapPos is set, so the checks below need
    /// MapPos assigned first.
    /// </summary>
    public WarShip(int id, Direction Direction, bool _self)
    {
        ShipData ship = GameData.DataManger.GetShipData(id);
        this.ID = id;
        this.m_Length = ship.occupied;
        this.m_Direction = Direction;
        isSelf = _self;
    }

    public WarShip(InGameShip data, bool _self)
    {
        isSelf = _self;

        ShipData ship = GameData.DataManger.GetShipData(data.ShipID);
        // An unknown ship id leaves length 0 and no MapPos, so AllLocation stays null.
        if(ship != null)
        {
            this.ID = data.ShipID;
            this.m_Length = ship.occupied;
            this.m_Direction = (Direction)data.Direction;
            // Setting MapPos here builds the cell array with the length and direction already
            // assigned above.
            this.MapPos = new GameVector2(data.ShipPos._X, data.ShipPos._Y);
        }else
        {
            this.m_Length = 0;
        }
    }

    public GameVector2 MapPos
    {
        get
        {
            return HeadPos;
        }
        set
        {
            // Each cell is GetBodyPos(head, i, direction) for i from 0 to length - 1, e.g. a
            // length 3 ship gives cells 0, 1 and 2. All cells start undamaged, so reassigning
            // MapPos clears every hit.
            this.AllLocation = new locationState[m_Length];
            for (int i = 0; i < m_Length; i++)
            {
             this.AllLocation[i] = new locationState(GameVector2.GetBodyPos(value, i, this.m_Direction));
           }
            HeadPos = value;
        }
    }

    public bool IsDestroy
    {
        get
        {
            // True only when every cell is hit, and a ship with an empty cell array counts as
            // destroyed.
            foreach (var val in AllLocation)
            {
                if (!val.IsDestroy)
                {
                    return false;
                }
            }
            return true;
        }
    }
    public bool isSelf;

    /// <summary>
    ///残り装甲数。
    /// </summary>
    public int LastPos
    {
        get
        {
            int lastpos = 0;
            foreach (var val in AllLocation)
            {
                if (!val.IsDestroy)
                {
                    lastpos++;
                }
            }
         return lastpos;
        }
    }

    /// <summary>
    ///この船は地図の境界線が居ないの報告。
    /// </summary>
    /// <returns><c>true</c>, 船は境界線に接触したの報告, <c>false</c> 船は境界線に接触していないの報告。</returns>
    public bool CheackBolder()
    {
        for (int i = 0; i < AllLocation.Length; i++)
        {
            // Valid cells run from 0 to 9 on both axes. A cell outside, e.g. X = 10, makes this
            // return true.
            if (AllLocation[i].pos.X >= 10 || AllLocation[i].pos.Y >= 10 ||
                AllLocation[i].pos.X < 0 || AllLocation[i].pos.Y < 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// この船は他の船と動けるのか。
    /// </summary>
    /// <returns><c>true</c>, 動ける, <c>false</c> 動けない.</returns>
    /// <param name="ship">Ship</param>
    public bool CheackShip(WarShip ship)
    {
        foreach (var val1 in AllLocation)
        {
            foreach (var val2 in ship.AllLocation)
            {
                // CheackPos applies GameVector2.CheackGround with range 1, so a pair fails when
                // any cell of one ship is within that range of a cell of the other, not only when
                // the ships overlap.
                if (val1.CheackPos(val2.pos))
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// この位置にシップは居るの報告。
    /// </summary>
    /// <returns><c>true</c>, 報告成功, <c>false</c> 報告失敗。</returns>
    /// <param name="pos">Position</param>
    public bool CheackPosOnShip(GameVector2 pos)
    {
        foreach (var val in AllLocation)
        {
            // Matches the exact cell only, unlike CheackPosOnShipRange, which uses the range
            // check.
            if (val.pos == pos)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// シップの攻撃範囲以内の報告。
    /// </summary>
    /// <returns><c>true</c>, 船は攻撃範囲以内にいるの報告, <c>false</c> 船は攻撃範囲以内にいないの報告。</returns>
    /// <param name="pos"></param>
    public bool CheackPosOnShipRange(GameVector2 pos)
    {
        foreach (var val in AllLocation)
        {
            if (val.CheackPos(pos))
            {
                return true;
            }
        }
        return false;
    }

    public bool TackeDamagePoint(GameVector2 pos)
    {
        foreach (var val in AllLocation)
        {
            // DamagePos is true only for the first hit on an undamaged cell, so a repeat shot on
            // the same cell returns false here.
            if (val.DamagePos(pos))
            {
                // IsDestroy is checked after the hit is recorded, so the sinking hit on an enemy
                // ship opens the alert. It also updates the achievement when RoundPassTime is at
                // most 5.
                if (IsDestroy)
                {
                    if (!isSelf)
                        LobbyControl.Instance.OpenLobbyWindow<MessageInfoWin>(EnumClass.WindowPrefabName.Window_MessageInfo, EnumClass.CloseUIEvent.None, (win) =>
                        {
                            win.OpenWindow(EnumClass.TipsKey.Alert_DestroyEnemyShip);
                        });
                    if (!isSelf && Battle.Instance.RoundPassTime <= 5f)
                        GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_PLACEHOLDER", 1);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// この船の周りにの版図を返すの報告。
    /// </summary>
    /// <returns>周りの版図子列。</returns>
    public System.Collections.Generic.List<GameVector2> getAllGrounds()
    {
        System.Collections.Generic.List<GameVector2> BodyList = new System.Collections.Generic.List<GameVector2>();
        foreach (var pos in AllLocation)
        {
            // Every cell adds its neighbours through getGroundVector_Eight, and the ship's own
            // cells are then taken out with List.Remove.
            pos.pos.getGroundVector_Eight(ref BodyList);
        }
        foreach (var body in AllLocation)
        {
            BodyList.Remove(body.pos);
        }
        return BodyList;
    }

    public System.Collections.Generic.List<GameVector2> getShipPos()
    {
        var list = new System.Collections.Generic.List<GameVector2>();
        foreach (var val in AllLocation)
        {
            list.Add(val.pos);
        }
        return list;
    }

    /// <summary>
    /// ポジションリストだった。
    /// </summary>
    public class locationState
    {
        public bool IsDestroy;
        //位置
        public GameVector2 pos;

        public locationState(GameVector2 point)
        {
            pos = point;
        }
        //この位置に船の攻撃範囲以内にいるか
        public bool CheackPos(GameVector2 Targetpos)
        {
            // Range 1 is the one measure behind both CheackShip and CheackPosOnShipRange.
            return GameVector2.CheackGround(pos, Targetpos, 1);
        }

        public bool DamagePos(GameVector2 Targetpos)
        {
            // An already hit cell reports false so the same shot cannot count twice.
            if (IsDestroy)
            {
                return false;
            }
            if (Targetpos == pos)
            {
                IsDestroy = true;
                return true;
            }
            return false;
        }
    }
}
