/*
 * Runs fleet placement before a battle. Once the ship models are loaded, a coroutine spawns one
 * CardShip per table ship. PutDownShip and RemoveShip move a ship on or off the board, while
 * m_Ships holds the placed ships that CheackShip tests compare against. RandomCreatMap copies a
 * random layout onto every card. GetKeepPlayerMap packs the fleet and anti-air pieces into
 * Battle.PlayerGameData and, against the AI, builds the enemy's data as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P2PBattle.Public;

/// <summary>
/// The formation board. The fleet waits beside it (ship k at cell (11, k), facing Left) until placed.
/// </summary>
public class MapCreater : MapGrid
{
    public static MapCreater mCreater;
    /// <summary>
    /// Holds the money as it stood when this board woke.
    /// </summary>
    public static int BeforMoney;

    [HideInInspector]
    public CreatAirdefenceItem AirdefenceCreaters;

    protected List<CardShip> m_Cards = new List<CardShip>();

    void Awake()
    {
        mCreater = this;
        BeforMoney = GameStats.Instance.Money;
        StartCoroutine(CreatFleet());
    }

    void OnDestroy()
    {
        if (mCreater == this) mCreater = null;
    }

    IEnumerator CreatFleet()
    {
        // One frame puts this after BattleGrid.Start; the models may still be loading.
        yield return null;
        // Then waits until the data is initialised and there are at least as many loaded ship
        // models as table entries.
        GameData data = GameData.DataManger;
        while (!data.IsInit || data.shipObj.Count < data.ShipData.Count) yield return null;

        foreach (ShipData sd in data.ShipData.Values)
        {
            WarShip ship = new WarShip(sd.id, Direction.Left, true);
            // m_Cards.Count before the add is this ship's index, so it also picks the waiting
            // slot.
            ship.MapPos = WaitPos(m_Cards.Count);
            GameObject obj = Instantiate(data.GetShipObj(sd.id), Grid2World(ship.MapPos), Quaternion.Euler(new Vector3(0, 90 * (int)Direction.Left, 0)), transform);
            obj.name = "Ship_" + sd.id;
            ship.mShipObj = obj.GetComponent<HullObject>();
            BoxCollider box = obj.AddComponent<BoxCollider>();
            // With 10 units per cell, occupied 3 gives a centre at z -10 and a length of 30,
            // spanning z -25 to 5: the head cell plus two cells behind it.
            box.center = new Vector3(0, 0, -5 * (sd.occupied - 1));
            box.size = new Vector3(10, 10, 10 * sd.occupied);
            CardShip card = obj.AddComponent<CardShip>();
            card.InitShip(ship);
            m_Cards.Add(card);
        }
        Debug.Log("Fleet of " + m_Cards.Count + " ships waits beside the board");
    }

    GameVector2 WaitPos(int index)
    {
        return new GameVector2(11, index);
    }

    /// <summary>
    /// On a refusal the ship keeps its cells, and stays in m_Ships only if it was placed and not being dragged.
    /// </summary>
    public bool PutDownShip(Vector3 worldPos, WarShip ship)
    {
        // The ship itself and any ship whose CheackBolder is true are dropped first, so the test
        // below never compares the ship with itself or with such a ship.
        m_Ships.RemoveAll(s => s == ship || s.CheackBolder());
        GameVector2 head = ship.MapPos;
        WarShip.locationState[] cells = ship.AllLocation;
        ship.MapPos = World2Grid(worldPos);

        // The move is refused when the new position fails CheackBolder or when any remaining
        // ship's CheackShip rejects it.
        if (ship.CheackBolder() || !m_Ships.TrueForAll(s => s.CheackShip(ship)))
        {
            Debug.Log("Ship_" + ship.ID + " cannot go to " + ship.MapPos + " facing " + ship.m_Direction);
            ship.MapPos = head;
            ship.AllLocation = cells;
            if (ship.PutOnMap && !ship.CheackBolder()) m_Ships.Add(ship);
            return false;
        }

        ship.PutOnMap = true;
        m_Ships.Add(ship);
        CardShip card = m_Cards.Find(c => c.mShip == ship);
        if (card != null) card.SetShip();
        Debug.Log("Ship_" + ship.ID + " placed at " + ship.MapPos + " facing " + ship.m_Direction);
        return true;
    }

    public void RemoveShip(CardShip card)
    {
        WarShip ship = card.mShip;
        m_Ships.Remove(ship);
        ship.PutOnMap = false;
        ship.m_Direction = Direction.Left;
        // The card's index gives back the same waiting slot the ship started in.
        ship.MapPos = WaitPos(m_Cards.IndexOf(card));
        card.SetShip();
        Debug.Log("Ship_" + ship.ID + " back beside the board");
    }

    public void RoateShip()
    {
        if (CardShip.ChoiceShip != null) CardShip.ChoiceShip.RoateShip();
    }

    public void RandomCreatMap()
    {
        List<WarShip> fleet = RandomFleet(true);
        m_Ships.Clear();
        foreach (CardShip card in m_Cards)
        {
            // Positions are matched by ship ID, so each card takes the heading and head cell that
            // the random layout gave that table entry.
            WarShip pos = fleet.Find(s => s.ID == card.mShip.ID);
            card.mShip.m_Direction = pos.m_Direction;
            card.mShip.MapPos = pos.MapPos;
            card.mShip.PutOnMap = true;
            m_Ships.Add(card.mShip);
            card.SetShip();
        }
        Debug.Log("Fleet placed at random");
    }

    /// <summary>
    /// Every ship of the data table at a random cell and heading, none touching another.
    /// </summary>
    public static List<WarShip> RandomFleet(bool self)
    {
        System.Random rnd = TUtility.GetRandom();
        Dictionary<int, ShipData> table = GameData.DataManger.ShipData;
        List<WarShip> fleet = new List<WarShip>();
        // A pass that cannot place some ship is thrown away, and a new pass starts from an empty
        // fleet. An empty table returns an empty list at once.
        while (fleet.Count < table.Count)
        {
            fleet.Clear();
            foreach (ShipData sd in table.Values)
            {
                WarShip ship = new WarShip(sd.id, Direction.Up, self);
                // Each ship gets up to 100 random tries, and the loop ends on the try that adds
                // it; if none does, the break below abandons the pass.
                for (int n = 0; n < 100 && !fleet.Contains(ship); n++)
                {
                    ship.m_Direction = (Direction)rnd.Next(4);
                    ship.MapPos = new GameVector2(rnd.Next(10), rnd.Next(10));
                    if (!ship.CheackBolder() && fleet.TrueForAll(s => s.CheackShip(ship))) fleet.Add(ship);
                }
                if (!fleet.Contains(ship)) break;
            }
        }
        return fleet;
    }

    static InGameData ToData(List<WarShip> fleet)
    {
        InGameData data = new InGameData();
        foreach (WarShip ship in fleet)
        {
            data.Ships.Add(new InGameShip { ShipID = ship.ID, Direction = (int)ship.m_Direction, ShipPos = new vector2 { _X = ship.MapPos.X, _Y = ship.MapPos.Y } });
        }
        return data;
    }

    public void GetKeepPlayerMap(Action<bool> callback)
    {
        // Refuses when there are fewer cards than table ships, or when any card's ship fails
        // CheackBolder, such as one still waiting at X 11.
        if (m_Cards.Count < GameData.DataManger.ShipData.Count || m_Cards.Exists(c => c.mShip.CheackBolder()))
        {
            Debug.Log("Place all ten ships on the board first");
            callback(false);
            return;
        }

        Battle.PlayerGameData = ToData(m_Cards.ConvertAll(c => c.mShip));
        if (AirdefenceCreaters != null)
        {
            foreach (CardItem item in AirdefenceCreaters.GetAllItems())
            {
                Battle.PlayerGameData.Items.Add(new InGameItem { ItemID = item.ID, ItemPos = new vector2 { _X = item.blockPos.X, _Y = item.blockPos.Y } });
            }
        }
        // The AI's fleet is placed at random and has no anti-air pieces.
        if (Battle.AIBattle) Battle.EnemyGameData = ToData(RandomFleet(false));
        Debug.Log("Fleet ready: " + Battle.PlayerGameData.Ships.Count + " ships, " + Battle.PlayerGameData.Items.Count + " anti-air pieces");
        callback(true);
    }
}
