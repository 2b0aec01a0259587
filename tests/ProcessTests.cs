using System.Collections.Generic;
using System.Linq;
using P2PBattle.Public;
using Xunit;

public class ProcessTests
{
    // Heads of the ten ships (1001 to 1010, heading Left, so each lies from its head toward +x) and every ship cell.
    static readonly int[,] Heads = { { 0, 0 }, { 7, 0 }, { 0, 2 }, { 5, 2 }, { 8, 2 }, { 0, 4 }, { 4, 4 }, { 6, 4 }, { 8, 4 }, { 0, 6 } };
    static readonly int[] Lengths = { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 };

    static IEnumerable<GameVector2> ShipCells()
    {
        for (int i = 0; i < 10; i++)
            for (int n = 0; n < Lengths[i]; n++)
                yield return new GameVector2(Heads[i, 0] + n, Heads[i, 1]);
    }

    static void PlaceFleet(GameProcess game)
    {
        game.Send("press LobbyControl ButtonEvent_BattleOnline", "wait 1");
        for (int i = 0; i < 10; i++)
            game.Send("drag Ship_" + (1001 + i) + " " + (10 * Heads[i, 0] + 5) + " " + (10 * Heads[i, 1] + 5), "wait 0.5");
        game.Send("drag AirDefenceShop 85 50");
        game.Expect("Ship_1010 placed at (0, 6)");
    }

    /// <summary>Both games place their fleets and match; returns them as (first to shoot, other).</summary>
    static GameProcess[] Match(GameProcess a, GameProcess b)
    {
        PlaceFleet(a);
        PlaceFleet(b);
        a.Send("press FormationWin ButtonEvent_MatchMaking");
        b.Send("press FormationWin ButtonEvent_MatchMaking");
        a.Expect("Matched with Bob");
        b.Expect("Matched with Alice");
        string aStart = a.Expect(" TURN", 60), bStart = b.Expect(" TURN", 60);
        foreach (string start in new[] { aStart, bStart })
        {
            // Each side starts once, on the other's ready report, in a second match too.
            Assert.Single(start.Split('\n'), l => l.Contains("===NextStep"));
            Assert.Contains("recive BattleReady", start.Substring(0, start.IndexOf("===NextStep")));
        }
        bool aFirst = aStart.EndsWith("YOUR TURN");
        return aFirst ? new[] { a, b } : new[] { b, a };
    }

    /// <summary>Two games on one match port, Alice and Bob, each with its own save folder.</summary>
    static void Online(System.Action<GameProcess, GameProcess> play)
    {
        int port = GameProcess.FreePort();
        using (var alice = new GameProcess("Alice", GameProcess.NewSaveFolder(), port))
        using (var bob = new GameProcess("Bob", GameProcess.NewSaveFolder(), port))
        {
            alice.Expect("Lobby ready");
            bob.Expect("Lobby ready");
            play(alice, bob);
        }
    }

    [Fact]
    public void OnlineBattle_TwoGamesPlayShotsItemsAndSurrenderToTheirEnd()
    {
        Online((alice, bob) =>
        {
            GameProcess[] sides = Match(alice, bob);
            GameProcess first = sides[0], other = sides[1];

            // Fighters over column 0 strike (0, 2), (0, 1) and (0, 0) on both games; of the bombers over
            // columns 7 to 9, the planes over the anti-air piece's columns 8 and 9 are shot down.
            first.Send("wait 1", "drag BattleItem_2001 205 25");
            first.Expect("Item 2001 strikes 3 cells");
            other.Expect("Player board (0, 0): hit");
            first.Expect("Change :False");
            first.Send("drag BattleItem_2003 295 25");
            first.Expect("Anti-air shot down 6 planes");
            first.Expect("Item 2003 strikes 3 cells");
            other.Expect("Anti-air shot down 6 planes");
            other.Expect("Player board (7, 0): hit");
            first.Expect("Change :False");
            foreach (GameVector2 cell in ShipCells().Where(c => (c.X != 0 || c.Y > 2) && c != new GameVector2(7, 0)))
            {
                first.Send("click EnemyBoard " + (205 + 10 * cell.X) + " " + (5 + 10 * cell.Y));
                first.Expect("Enemy board " + cell + ": ");
                other.Expect("Player board " + cell + ": ");
            }
            string won = first.Expect("[Label_Name1]");
            Assert.EndsWith("[Label_Name1] " + other.Name, won);
            Assert.Contains("[Label_Result] VICTORY", won + first.Expect("[Label_Award1]"));
            Assert.Contains("LEADERBOARD_ID_PVP = 10", first.Expect("LEADERBOARD_ID_PVP"));
            string lost = other.Expect("[Label_Award1]");
            Assert.Contains("[Label_Result] DEFEAT", lost);
            Assert.Contains("[Label_Name1] " + first.Name, lost);

            // A second match in the same games: one shot, torpedo planes all shot down over column 9, then a surrender.
            first.Send("press BattleResultWin CloseWindow", "wait 2");
            other.Send("press BattleResultWin CloseWindow", "wait 2");
            sides = Match(alice, bob);
            sides[0].Send("wait 1", "click EnemyBoard 205 5");
            sides[1].Expect("Player board (0, 0): hit");
            sides[0].Expect("Change :False");
            sides[0].Send("drag BattleItem_2002 295 5");
            sides[0].Expect("Anti-air shot down 10 planes");
            sides[0].Expect("[Label_Power] 70/100");
            sides[1].Expect("Anti-air shot down 10 planes");
            sides[1].Expect("[Label_State] YOUR TURN");
            sides[1].Send("press BattleWin ButtonEvent_Surrender", "wait 1", "press AlertWin ButtonEvent_Yes");
            sides[1].Expect("[Label_Result] DEFEAT");
            sides[0].Expect("recive Surrender");
            sides[0].Expect("[Label_Result] VICTORY");
        });
    }

    [Fact]
    public void OnlineBattle_AnIdleTurnPassesAndAQuitLeavesTheOtherAgainstTheAI()
    {
        Online((alice, bob) =>
        {
            GameProcess[] sides = Match(alice, bob);
            sides[0].Expect("Round Time Out:   self");
            sides[1].Expect("[Label_State] YOUR TURN");
            sides[1].Send("quit");
            sides[0].Expect("remote lost connect");
            sides[0].Expect("AI fires at");
        });
    }

    [Fact]
    public void Volume_HoldsAfterARestart()
    {
        string save = GameProcess.NewSaveFolder();
        using (var game = new GameProcess("Alice", save, GameProcess.FreePort()))
        {
            game.Expect("Lobby ready");
            game.Send("press AudioManagement SetVolum BGMVolum 0.5", "quit");
        }
        using (var game = new GameProcess("Alice", save, GameProcess.FreePort()))
        {
            game.Expect("Lobby ready");
            game.Send("press AudioManagement GetVolum BGMVolum");
            Assert.Contains("= 0.5", game.Expect("= "));
        }
    }

    [Fact]
    public void Quit_BeforeTheLobbyLoadsEndsWithoutAnError()
    {
        using (var game = new GameProcess("Alice", GameProcess.NewSaveFolder(), GameProcess.FreePort()))
        {
            game.Send("quit");
            Assert.DoesNotContain("Exception", game.Rest());
        }
    }

    [Fact]
    public void Chinese_ADeviceInChineseShowsTheChineseTexts()
    {
        using (var game = new GameProcess("Alice", GameProcess.NewSaveFolder(), GameProcess.FreePort(), "zh_CN.UTF-8"))
        {
            game.Expect("Lobby ready");
            game.Send("press LobbyControl ButtonEvent_BattleAI", "wait 1", "press FormationWin ButtonEvent_Start");
            game.Expect("[MessageInfo] 请先部署全部舰船");
        }
    }

    [Fact]
    public void PBuffer_AMessageReadsBackEqual()
    {
        var sent = new C2C_RoundMotion { Item = 2003 };
        sent.AttackPos.Add(new vector2 { _X = 4, _Y = 9 });
        byte[] bytes = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_RoundMotion, sent);
        Assert.Equal(new byte[] { 4, 0, 0, 0 }, bytes.Take(4));
        C2C_RoundMotion read = PBuffer.DeSerialize<C2C_RoundMotion>(bytes);
        Assert.Equal(2003, read.Item);
        Assert.Equal(9, read.AttackPos.Single()._Y);
    }
}
