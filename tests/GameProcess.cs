using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>A game started as the README starts it, in its own process, driven on its standard input.</summary>
public sealed class GameProcess : IDisposable
{
    readonly Process m_Process;
    readonly List<string> m_Lines = new List<string>();
    int m_Read;

    public readonly string Name;

    public GameProcess(string name, string save, int port, string lang = null)
    {
        Name = name;
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        info.Environment["GAME_SPEED"] = "10";
        info.Environment["GAME_SAVE_DIR"] = save;
        info.Environment["GAME_PLAYER_NAME"] = name;
        info.Environment["GAME_MATCH_PORT"] = port.ToString();
        if (lang != null) info.Environment["LANG"] = lang;
        m_Process = Process.Start(info);
        m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Lines) m_Lines.Add(e.Data); };
        m_Process.BeginOutputReadLine();
    }

    public void Send(params string[] lines)
    {
        foreach (string line in lines)
            m_Process.StandardInput.WriteLine(line);
        m_Process.StandardInput.Flush();
    }

    /// <summary>Waits for a line holding the text, after the last one found; returns the lines read up to it.</summary>
    public string Expect(string text, int seconds = 30)
    {
        var read = new List<string>();
        for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(20))
        {
            lock (m_Lines)
            {
                for (; m_Read < m_Lines.Count; m_Read++)
                {
                    read.Add(m_Lines[m_Read]);
                    if (m_Lines[m_Read].Contains(text))
                    {
                        m_Read++;
                        return string.Join("\n", read);
                    }
                }
            }
        }
        Assert.Fail("no line with \"" + text + "\"; the game printed:\n" + string.Join("\n", read));
        return null;
    }

    /// <summary>Waits for the game to end; returns the lines it printed after the last one found.</summary>
    public string Rest()
    {
        m_Process.WaitForExit();
        lock (m_Lines) return string.Join("\n", m_Lines.GetRange(m_Read, m_Lines.Count - m_Read));
    }

    public void Dispose()
    {
        try
        {
            Send("quit");
        }
        catch (IOException)
        {
            // It has quit already.
        }
        if (!m_Process.WaitForExit(10000)) m_Process.Kill();
    }

    public static string NewSaveFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
