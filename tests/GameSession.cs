using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("ByName", "Game.Tests")]

/// <summary>Runs the tests of a class in the order of their names: they play on one booted game.</summary>
public class ByName : ITestCaseOrderer
{
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
    {
        return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }
}

/// <summary>The game booted once in this process, as the player starts it, driven by typed commands.</summary>
public static class GameSession
{
    static StringWriter s_Out;

    /// <summary>Carries out the lines and returns what the game printed meanwhile.</summary>
    public static string Run(params string[] lines)
    {
        if (s_Out == null)
        {
            string save = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
            Console.SetOut(s_Out = new StringWriter());
            Player.Boot();
        }
        int start = s_Out.GetStringBuilder().Length;
        foreach (string line in lines)
            Player.Execute(line);
        return s_Out.ToString().Substring(start);
    }

    /// <summary>Runs "wait 1" until the condition holds, at most the given seconds of game time.</summary>
    public static string WaitFor(Func<bool> done, int seconds = 60)
    {
        string output = "";
        for (int i = 0; i < seconds && !done(); i++)
            output += Run("wait 1");
        Assert.True(done(), "timed out; the game printed:\n" + output);
        return output;
    }

    /// <summary>World point "x z" of cell (x, y) on a board whose origin is given.</summary>
    public static string At(UnityEngine.Vector3 origin, GameVector2 cell)
    {
        return (origin.x + 10 * cell.X + 5) + " " + (origin.z + 10 * cell.Y + 5);
    }
}
