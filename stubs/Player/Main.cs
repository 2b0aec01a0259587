// Stand-in for the Unity player: boots the game, runs frames in real time and carries out typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Player
{
    static float s_Speed = 1f;
    static volatile bool s_Eof;

    public static void Main(string[] args)
    {
        Boot();
        var lines = new ConcurrentQueue<string>();
        var reader = new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Enqueue(l);
            s_Eof = true;
        }) { IsBackground = true };
        reader.Start();

        var clock = System.Diagnostics.Stopwatch.StartNew();
        double period = 1.0 / (30.0 * s_Speed);
        long frames = 0;
        int holdUntil = 0;
        while (true)
        {
            while (Time.frameCount >= holdUntil && lines.TryDequeue(out var line))
            {
                var a = Split(line);
                if (a.Count == 0) continue;
                Echo("> " + line.Trim());
                if (a[0] == "quit") Exit();
                if (a[0] == "wait") holdUntil = Time.frameCount + Frames(a);
                else Execute(line);
            }
            if (s_Eof && lines.IsEmpty && Time.frameCount >= holdUntil) Exit();
            try { Engine.Frame(); }
            catch (Exception e) { Debug.LogException(e); }
            frames++;
            double ahead = frames * period - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }

    public static void Boot()
    {
        if (!float.TryParse(Environment.GetEnvironmentVariable("GAME_SPEED"), NumberStyles.Float, CultureInfo.InvariantCulture, out s_Speed) || s_Speed <= 0)
            s_Speed = 1f;
        string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        Engine.SaveFolder = string.IsNullOrEmpty(save) ? "save" : save;
        Engine.SceneNames = Enum.GetNames(typeof(ClientApp.SceneName));
        Content.Install();
        SceneManager.LoadScene(ClientApp.SceneName.Start_0.ToString());
        Engine.FlushDestroys();
    }

    static void Exit()
    {
        Engine.Quit();
        Console.Out.Flush();
        Environment.Exit(0);
    }

    /// <summary>Carries out one typed command between frames; "wait" runs its frames at once.</summary>
    public static void Execute(string line)
    {
        try
        {
            var a = Split(line);
            if (a.Count == 0) return;
            switch (a[0])
            {
                case "press": Press(a); break;
                case "click": Pointer(a, false); break;
                case "drag": Pointer(a, true); break;
                case "wait": for (int n = Frames(a); n > 0; n--) Engine.Frame(); break;
                case "quit": Engine.Quit(); break;
                default: Echo("? unknown command: " + a[0]); break;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
        }
        Engine.FlushDestroys();
    }

    static void Echo(string text)
    {
        Console.Out.WriteLine(text);
        Console.Out.Flush();
    }

    static List<string> Split(string line)
    {
        var list = new List<string>();
        foreach (Match m in Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)"))
            list.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        return list;
    }

    static int Frames(List<string> a)
    {
        if (a.Count > 1 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0)
            return (int)Math.Round(s / Engine.FrameStep);
        Echo("? wait needs a number of seconds");
        return 0;
    }

    static void Press(List<string> a)
    {
        if (a.Count < 3) { Echo("? usage: press <Component> <Method> [args]"); return; }
        Component target = null;
        foreach (var go in Engine.LiveObjects())
            foreach (var c in go.GetComponents<Component>())
            {
                if (c.GetType().Name != a[1] && c.GetType().FullName != a[1]) continue;
                bool active = c.gameObject.activeInHierarchy, best = target != null && target.gameObject.activeInHierarchy;
                if (target == null || active && !best || active == best && c.GetInstanceID() > target.GetInstanceID()) target = c;
            }
        if (target == null) { Echo("? no live component " + a[1]); return; }
        var args = a.GetRange(3, a.Count - 3);
        bool named = false;
        foreach (var m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
            if (m.Name != a[2]) continue;
            named = true;
            var ps = m.GetParameters();
            if (args.Count > ps.Length) continue;
            var values = new object[ps.Length];
            bool ok = true;
            for (int i = 0; i < ps.Length && ok; i++)
            {
                if (i < args.Count) ok = TryConvert(args[i], ps[i].ParameterType, out values[i]);
                else if (ps[i].IsOptional) values[i] = Type.Missing;
                else ok = false;
            }
            if (!ok) continue;
            object result = m.Invoke(target, values);
            if (m.ReturnType != typeof(void)) Echo("= " + result);
            return;
        }
        Echo(named ? "? " + a[1] + "." + a[2] + " takes other arguments than: " + string.Join(" ", args) : "? no public method " + a[1] + "." + a[2]);
    }

    static bool TryConvert(string s, Type t, out object value)
    {
        value = null;
        try
        {
            if (t == typeof(string)) value = s;
            else if (t.IsEnum) value = Enum.Parse(t, s, true);
            else if (t == typeof(bool)) value = s == "1" || (s != "0" && bool.Parse(s));
            else if (t.IsPrimitive) value = Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            else return false;
            return true;
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            return false;
        }
    }

    /// <summary>click: pointer down and click; drag: begin drag, drag and end drag; each to the nearest handler up the hierarchy.</summary>
    static void Pointer(List<string> a, bool drag)
    {
        if (a.Count < 2 || (drag ? a.Count < 4 : a.Count == 3)) { Echo(drag ? "? usage: drag <object> <x> <z>" : "? usage: click <object> [x z]"); return; }
        GameObject go = null;
        foreach (var o in Engine.LiveObjects())
            if (o.name == a[1] && o.activeInHierarchy) go = o;
        if (go == null) { Echo("? no live active object " + a[1]); return; }
        Vector3 from = go.transform.position, at = from;
        if (a.Count >= 4)
        {
            if (!float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(a[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
            {
                Echo("? bad coordinates " + a[2] + " " + a[3]);
                return;
            }
            at = new Vector3(x, 0, z);
        }
        var e = new PointerEventData
        {
            pointerCurrentRaycast = new RaycastResult { worldPosition = at },
            pointerPressRaycast = new RaycastResult { worldPosition = drag ? from : at },
        };
        // Only the events named here are sent. Unity's input module also sends pointer up between
        // pointer down and click, and sends potential-drag and pointer down/up events around a
        // drag, so an IPointerUpHandler or IInitializePotentialDragHandler never runs here.
        bool hit = drag
            ? Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e)) | Send<IDragHandler>(go, h => h.OnDrag(e)) | Send<IEndDragHandler>(go, h => h.OnEndDrag(e))
            : Send<IPointerDownHandler>(go, h => h.OnPointerDown(e)) | Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        if (!hit) Echo("? " + a[1] + " has no " + (drag ? "drag" : "pointer") + " handler");
    }

    static bool Send<T>(GameObject go, Action<T> call) where T : class
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var handlers = Array.FindAll(t.gameObject.GetComponents<Component>(), c => c is T);
            if (handlers.Length == 0) continue;
            foreach (var h in handlers)
            {
                try { call(h as T); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            return true;
        }
        return false;
    }
}
