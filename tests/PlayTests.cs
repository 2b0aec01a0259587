/*
 * Plays one AI match and a second battle on a single booted game through GameSession. The tests
 * share every piece of game state and must run in name order, T01 to T13, each starting where the
 * one before stopped: lobby, formation placement and rotation, anti-air purchases, auto formation,
 * battle turns, items, combo, victory, result screen, AI aim and surrender. The helpers read live
 * objects: Card finds a placed ship, EnemyCells lists unshot enemy cells, and Shoot waits for the
 * player's turn before clicking. Assertions check both the printed text and object fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>One game, booted once and played on in the order of the test names.</summary>
public class PlayTests
{
    /// <summary>
    /// Enemy is the origin of the enemy board that At offsets by 10 units per cell plus 5, which
    /// aims at a cell's centre: with origin.x 0, cell x 3 gives 35.
    /// </summary>
    static Vector3 Formation = Content.FormationOrigin, Enemy = Content.EnemyOrigin;

    static WarShip Card(int id)
    {
        // First throws when no card has the ID, which fails the test.
        return Object.FindObjectOfType<MapCreater>().GetComponentsInChildren<CardShip>().First(c => c.mShip.ID == id).mShip;
    }

    /// <summary>
    /// Scans the whole 10 by 10 enemy board x first, so index 0 is the lowest unshot cell by x,
    /// then by y.
    /// </summary>
    static List<GameVector2> EnemyCells(bool onShip)
    {
        GameMap map = Battle.Instance.e_GameMap;
        var cells = new List<GameVector2>();
        for (int x = 0; x < 10; x++)
            for (int y = 0; y < 10; y++)
            {
                var cell = new GameVector2(x, y);
                // Cells already shot are skipped either way; onShip true keeps cells under an
                // enemy ship and false keeps open water.
                if (!map.IsShot(cell) && map.m_Ships.Any(s => s.CheackPosOnShip(cell)) == onShip) cells.Add(cell);
            }
        return cells;
    }

    static string Shoot(GameVector2 cell)
    {
        // Waits up to 120 game seconds for the player's turn with a shot left and
        // MapDrage.Motioned set, then clicks and lets 4 seconds run so the result prints.
        WaitFor(() => Battle.Instance.IsSelfRound && Battle.Instance.motions > 0 && MapDrage.Motioned, 120);
        return Run("click EnemyBoard " + At(Enemy, cell), "wait 4");
    }

    [Fact]
    public void T01_Boot_ReachesTheLobbyWithItsMusicAndTables()
    {
        // The first Run boots the game; 3 seconds let the lobby finish loading.
        string output = Run("wait 3");
        Assert.Contains("BGM: BGM_Lobby", output);
        Assert.Contains("Lobby ready, player: PLAYER", output);
        Assert.Equal(10, GameData.DataManger.shipObj.Count);
        Assert.Equal(5, GameData.DataManger.itemObj.Count);
        Assert.Equal("Enemy ship destroyed!", TUtility.GetLocalizationText("Alert_DestroyEnemyShip"));
    }

    [Fact]
    public void T02_LobbyButtons_OpenTheFormationInEachMode()
    {
        // Online mode shows matchmaking instead of start. The window is then reopened in AI mode,
        // which every later test plays in.
        Run("press LobbyControl ButtonEvent_BattleOnline", "wait 1");
        FormationWin win = Object.FindObjectOfType<FormationWin>();
        Assert.True(win.IsOpen && win.Btn_MatchMaking.gameObject.activeSelf && !win.Btn_Start.gameObject.activeSelf);
        Assert.False(Battle.AIBattle);

        Assert.Contains("Lobby menu: ButtonEvent_BattleAI", Run("press FormationWin CloseWindow", "wait 1"));
        // The formation opens with 300 coins, which T05 spends down from.
        Assert.Contains("[Label_Money] 300", Run("press LobbyControl ButtonEvent_BattleAI", "wait 1"));
        win = Object.FindObjectOfType<FormationWin>();
        Assert.True(win.IsOpen && win.Btn_Start.gameObject.activeSelf && !win.Btn_MatchMaking.gameObject.activeSelf);
        Assert.True(Battle.AIBattle);
    }

    [Fact]
    public void T03_Formation_ShipsDropOnlyWhereTheyFit()
    {
        Assert.Contains("Ship_1001 placed at (3, 3)", Run("drag Ship_1001 35 35", "wait 1"));
        // The ship sits exactly at the dropped point, the centre of cell (3, 3).
        Assert.Equal(new Vector3(35, 0, 35), Object.FindObjectOfType<MapCreater>().transform.Find("Ship_1001").position);

        // Ship 1002 (three cells, heading Left) at (4, 4) touches 1001 diagonally; past x = 100 it is off the board.
        Assert.Contains("Ship_1002 cannot go to (4, 4)", Run("drag Ship_1002 45 45", "wait 1"));
        // A refused drop leaves the card at its place beside the board, cell (11, 1), outside
        // columns 0 to 9.
        Assert.Equal(new GameVector2(11, 1), Card(1002).MapPos);
        // First it fits at (7, 7); dropping it at x 150 then sends it back, and CheackBolder
        // reports it as off the board.
        Run("drag Ship_1002 75 75", "wait 1");
        Assert.Contains("Ship_1002 back beside the board", Run("drag Ship_1002 150 35", "wait 1"));
        Assert.True(Card(1002).CheackBolder());
        // A second drop off the board, this time at negative x, also sends it back.
        Assert.Contains("Ship_1002 back beside the board", Run("drag Ship_1002 75 75", "drag Ship_1002 -15 5", "wait 1"));
    }

    [Fact]
    public void T04_Formation_RotateTurnsTheChosenShipUnlessItDoesNotFit()
    {
        Assert.Contains("Ship_1001 placed at (3, 3) facing Up", Run("click Ship_1001", "press FormationWin ButtonEvent_Rotate", "wait 1"));
        // After turning, the fourth cell of the ship anchored at (3, 3) is (3, 0), three rows
        // lower in y.
        Assert.Equal(new GameVector2(3, 0), Card(1001).AllLocation[3].pos);

        // Ship 1003 at the bottom edge, heading Left: heading Up would leave the board.
        Run("drag Ship_1003 75 5", "wait 1");
        Assert.Contains("Ship_1003 cannot go to (7, 0) facing Up", Run("click Ship_1003", "press FormationWin ButtonEvent_Rotate", "wait 1"));
        // A refused rotation keeps the old heading.
        Assert.Equal(Direction.Left, Card(1003).m_Direction);
    }

    [Fact]
    public void T05_Formation_AntiAirPiecesCostTheirPriceUpToThree()
    {
        // Each piece costs 100: 300 becomes 200.
        Assert.Contains("[Label_Money] 200", Run("drag AirDefenceShop 25 50", "wait 1"));
        Run("drag AntiAir(Clone) 65 50");
        Assert.Equal(new Vector3(65, 0, 50), Object.FindObjectOfType<CardItem>().transform.position);
        // Clicking a placed piece takes it back and refunds it: 200 becomes 300.
        Assert.Contains("[Label_Money] 300", Run("click AntiAir(Clone)", "wait 1"));
        // Three buys at 100 each spend 300 down to 0.
        Assert.Contains("[Label_Money] 0", Run("drag AirDefenceShop 15 50", "drag AirDefenceShop 45 50", "drag AirDefenceShop 85 50", "wait 1"));
        CreatAirdefenceItem shop = Object.FindObjectOfType<CreatAirdefenceItem>();
        Run("drag AirDefenceShop 65 50", "wait 1");
        // The fourth drag, with no money left, adds nothing, so the count stays 3.
        Assert.Equal(3, shop.CreatedItem.Count);

        // One too dear: with 50 coins left and a free slot the piece is refused.
        Run("click AntiAir(Clone)", "click AntiAir(Clone)", "wait 1");
        MapCreater.BeforMoney = 50;
        Run("drag AirDefenceShop 65 50", "wait 1");
        Assert.Single(shop.CreatedItem);
        // Restores the 200 that the two refunds left, so later tests see the balance they would
        // otherwise have.
        MapCreater.BeforMoney = 200;
    }

    [Fact]
    public void T06_Formation_StartNeedsTheWholeFleetThenLoadsTheBattle()
    {
        Assert.Contains("[MessageInfo] Place all your ships first", Run("press FormationWin ButtonEvent_Start", "wait 1"));

        // Auto places all 10 ships. Each is on the board, and each pair passes CheackShip, checked
        // in both orders.
        Run("press FormationWin ButtonEvent_Auto", "wait 1");
        List<WarShip> fleet = MapCreater.mCreater.m_Ships;
        Assert.Equal(10, fleet.Count);
        Assert.All(fleet, s => Assert.False(s.CheackBolder()));
        Assert.All(fleet, s => Assert.All(fleet.Where(o => o != s), o => Assert.True(s.CheackShip(o))));

        string output = Run("press FormationWin ButtonEvent_Start", "wait 8");
        // The single anti-air piece left over from T05 goes into battle.
        Assert.Contains("Fleet ready: 10 ships, 1 anti-air pieces", output);
        Assert.Contains("achievement ACHIEVEMENT_ID_01 += 100 (total 100)", output);
        Assert.Contains("[Label_State] YOUR TURN", output);
        // The enemy starts with a whole fleet of 10.
        Assert.Equal(10, Battle.Instance.e_GameMap.GetLastShipCount());
    }

    [Fact]
    public void T07_Battle_AHitKeepsTheTurnAMissPassesItAndTheAIShootsBack()
    {
        // The first cell of a ship longer than one, so the hit cannot sink it and the turn stays
        // with the player.
        GameVector2 ship = Battle.Instance.e_GameMap.m_Ships.First(s => s.m_Length > 1).AllLocation[0].pos;
        Assert.Contains("Enemy board " + ship + ": hit", Shoot(ship));
        Assert.True(Battle.Instance.IsSelfRound);

        // A cell shot before does not use the shot.
        Run("click EnemyBoard " + At(Enemy, ship));
        // Clicking the same cell again leaves the one remaining shot unspent.
        Assert.Equal(1, Battle.Instance.motions);

        // Once the shot is fired the turn is spent: an item is refused until the next one.
        WaitFor(() => Battle.Instance.IsSelfRound && Battle.Instance.motions > 0, 120);
        // The click fires at open water, and the item dragged in the same batch comes after the
        // shot, so it is refused.
        string output = Run("click EnemyBoard " + At(Enemy, EnemyCells(false)[0]), "drag BattleItem_2001 " + At(Enemy, EnemyCells(false)[0]));
        Assert.Contains("BattleItem_2001: not your turn", output);
        output = Run("wait 4");
        Assert.Contains(": miss", output);
        Assert.Contains("AI fires at", output);
        Assert.False(Battle.Instance.IsSelfRound);
        // The AI's turn runs until the player's turn comes back; 2 more seconds let the state
        // label print.
        Assert.Contains("[Label_State] YOUR TURN", WaitFor(() => Battle.Instance.IsSelfRound, 120) + Run("wait 2"));
    }

    [Fact]
    public void T08_Battle_ThreeHitsInARowCountAComboAndSinkingShowsTheNotice()
    {
        // The first one-cell enemy ship. Hitting two other ship cells and then this one makes
        // three hits in a row, and the last sinks it.
        WarShip small = Battle.Instance.e_GameMap.m_Ships.First(s => s.m_Length == 1);
        string output = "";
        foreach (GameVector2 cell in EnemyCells(true).Where(c => !small.CheackPosOnShip(c)).Take(2))
            output += Shoot(cell);
        output += Shoot(small.AllLocation[0].pos);
        Assert.Contains("ACHIEVEMENT_ID_SELF_COMBO_3 unlocked", output);
        Assert.Contains("sunk", output);
        Assert.Contains("[MessageInfo] Enemy ship destroyed!", output + Run("wait 1"));
        // The sunk hull's wireframe has swept from the near end of its range to the far end.
        Run("wait 3");
        // Distence must land between 90 and the end of MaskRange after 3 seconds.
        Assert.InRange(small.mShipObj.Distence, 90, small.mShipObj.MaskRange[1]);
        Assert.True(Battle.Instance.IsSelfRound);
    }

    [Fact]
    public void T09_Battle_AnItemStrikesItsAreaAndLowersThePower()
    {
        // Fighters strike 1 x 3 cells back from the cell: (x, 9), (x, 8) and (x, 7) of a column not shot there yet.
        BattleWin win = Object.FindObjectOfType<BattleWin>();
        GameMap map = Battle.Instance.e_GameMap;
        // The lowest column whose rows 7 to 9 are all unshot. Row 6 is recorded so the strike can
        // be shown not to reach it.
        int x = Enumerable.Range(0, 10).First(i => Enumerable.Range(7, 3).All(y => !map.IsShot(new GameVector2(i, y))));
        bool below = map.IsShot(new GameVector2(x, 6));
        // The fighters cost 20 of the 100 power.
        Assert.Contains("[Label_Power] 80/100", Run("drag BattleItem_2001 " + At(Enemy, new GameVector2(x, 9)), "wait 3"));
        Assert.Equal(80, win.BattlePower);
        Assert.True(Enumerable.Range(7, 3).All(y => map.IsShot(new GameVector2(x, y))));
        Assert.Equal(below, map.IsShot(new GameVector2(x, 6)));

        // The big bomb takes the last 80 of the power; then even the fighters are refused.
        WaitFor(() => Battle.Instance.IsSelfRound && Battle.Instance.motions > 0, 120);
        // The big bomb spends the remaining 80, leaving 0, so the fighters' 20 can no longer be
        // paid.
        Assert.Contains("strikes", Run("drag BattleItem_2004 " + At(Enemy, new GameVector2(4, 9)), "wait 3"));
        Assert.Equal(0, win.BattlePower);
        WaitFor(() => Battle.Instance.IsSelfRound && Battle.Instance.motions > 0, 120);
        Assert.Contains("BattleItem_2001: not enough power", Run("drag BattleItem_2001 " + At(Enemy, new GameVector2(0, 0))));
    }

    [Fact]
    public void T10_Battle_EndsWhenAFleetIsSunkWithTheResultAndTheCoins()
    {
        int money = GameStats.Instance.Money;
        string output = "";
        while (!Battle.Instance.m_GameOver)
            output += Shoot(EnemyCells(true)[0]);
        output += Run("wait 2");
        Assert.Contains("[Label_Result] VICTORY", output);
        Assert.Contains("[Label_Award0] ＄", output);
        Assert.Contains("[Label_Hit0]", output);
        Assert.Contains("[Label_Energy0] 100", output);
        Assert.True(GameStats.Instance.Money > money);
    }

    [Fact]
    public void T11_Result_ClosingReturnsToTheLobbyAndAsksForTheInterstitial()
    {
        string output = Run("press BattleResultWin CloseWindow", "wait 3");
        Assert.Contains("Ads: show interstitial", output);
        Assert.Contains("Lobby menu: ButtonEvent_BattleAI", output);
    }

    [Fact]
    public void T12_Battle_TheAIAimsBesideAHitOnAShipAfloat()
    {
        // Starts a second AI battle the same way as T06, with auto placement.
        Run("press LobbyControl ButtonEvent_BattleAI", "wait 1", "press FormationWin ButtonEvent_Auto", "wait 1", "press FormationWin ButtonEvent_Start", "wait 8");
        WarShip ship = Battle.Instance.m_GameMap.m_Ships.First(s => s.m_Length == 4);
        GameVector2 hit = ship.AllLocation[1].pos;
        // Damages the player's own four-cell ship at its second cell directly, so the AI has a hit
        // on a ship that is still afloat.
        Battle.Instance.m_GameMap.DamageBlock(hit);

        // A miss on open water passes the turn to the AI.
        string output = Shoot(EnemyCells(false)[0]);
        string aim = output.Split('\n').First(l => l.StartsWith("AI fires at"));
        // The AI's target must be one of the four cells one step from the hit, one for each
        // Direction value 0 to 3.
        Assert.Contains(aim.Substring("AI fires at ".Length), string.Join(" ", Enumerable.Range(0, 4).Select(d => GameVector2.GetBodyPos(hit, 1, (Direction)d).ToString())));
    }

    [Fact]
    public void T13_Battle_SurrenderThroughTheAlertEndsItAsALoss()
    {
        WaitFor(() => Battle.Instance.IsSelfRound, 120);
        // Surrender first asks through the alert window; the battle ends only after Yes.
        Assert.Contains("[AlertInfo] Surrender this battle?", Run("press BattleWin ButtonEvent_Surrender", "wait 1"));
        string output = Run("press AlertWin ButtonEvent_Yes", "wait 2");
        Assert.Contains("[Label_Result] DEFEAT", output);
        // The game is over and GameStatis records it as a loss.
        Assert.True(Battle.Instance.m_GameOver && !Battle.Instance.GameStatis.Win);
    }
}
