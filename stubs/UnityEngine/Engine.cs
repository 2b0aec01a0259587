// Stand-in for the Unity engine: lifecycle, frame loop, coroutines, Invoke, destroys, Time and Debug.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>The engine's own entry points for the player and its content.</summary>
public static class Engine
{
    public const float FrameStep = 1f / 30f;
    /// <summary>While true, every new GameObject (and every clone) is a prefab template: no lifecycle, no scene.</summary>
    public static bool BuildingTemplates;
    /// <summary>Builds the root objects of the named scene.</summary>
    public static Action<string> SceneContent;
    /// <summary>Scene names in build-index order.</summary>
    public static string[] SceneNames = new string[0];
    public static string SaveFolder = "save";

    internal static int s_Frame;
    internal static double s_Time;
    internal static SceneData s_Loading;
    internal static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
    static readonly List<GameObject> s_All = new List<GameObject>();
    static readonly List<Component> s_StartQueue = new List<Component>();
    static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
    static readonly List<(MonoBehaviour b, string name, double time, int frame)> s_Invokes = new List<(MonoBehaviour, string, double, int)>();
    static readonly List<Object> s_Pending = new List<Object>();
    static readonly List<(Object o, double time)> s_Delayed = new List<(Object, double)>();
    static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
    static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Thread-safe: the action runs on the main thread at the start of the next frame.</summary>
    public static void RunOnMainThread(Action action) => s_MainThread.Enqueue(action);

    /// <summary>Live (non-template, not destroyed) GameObjects in creation order.</summary>
    public static List<GameObject> LiveObjects() => new List<GameObject>(s_All);

    internal static void Register(GameObject go)
    {
        s_All.Add(go);
        go.m_Scene = s_Loading ?? SceneManager.s_Active;
    }

    /// <summary>Sets a field (public or not, declared by a base too); a dotted path reaches into nested fields and structs.</summary>
    public static void SetField(object target, string path, object value)
    {
        int dot = path.IndexOf('.');
        FieldInfo f = FindField(target.GetType(), dot < 0 ? path : path.Substring(0, dot));
        if (dot < 0) { f.SetValue(target, value); return; }
        object inner = f.GetValue(target);
        SetField(inner, path.Substring(dot + 1), value);
        f.SetValue(target, inner);
    }

    static FieldInfo FindField(Type t, string name)
    {
        for (var b = t; b != null; b = b.BaseType)
        {
            var f = b.GetField(name, Declared | BindingFlags.Static);
            if (f != null) return f;
        }
        throw new MissingFieldException(t.Name, name);
    }

    internal static MethodInfo FindMethod(Type t, string name)
    {
        lock (s_Methods)
        {
            if (s_Methods.TryGetValue((t, name), out var m)) return m;
            for (var b = t; b != null && m == null; b = b.BaseType) m = b.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            return s_Methods[(t, name)] = m;
        }
    }

    /// <summary>Calls a parameterless message method (private or inherited too); an exception is printed.</summary>
    internal static object Send(object target, string message) => Call(FindMethod(target.GetType(), message), target, null);

    static object Call(MethodInfo m, object target, object[] args)
    {
        try { return m?.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        return null;
    }

    internal static void SendMessage(GameObject go, string name)
    {
        bool any = false;
        foreach (var c in go.m_Components.ToArray())
        {
            MethodInfo m = null;
            for (var b = c.GetType(); b != null && m == null && c is MonoBehaviour; b = b.BaseType)
                m = Array.Find(b.GetMethods(Declared), mi => mi.Name == name && mi.GetParameters().Length == 0);
            if (m == null || c.m_Destroyed) continue;
            any = true;
            Call(m, c, null);
        }
        if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
    }

    internal static void AwakeComponent(Component c)
    {
        if (s_Loading != null || c.m_Destroyed || c.m_GameObject.m_Template) return;
        if (!c.m_Awoken)
        {
            c.m_Awoken = true;
            s_StartQueue.Add(c);
            Send(c, "Awake");
        }
        if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) Send(c, "OnEnable");
    }

    static void Activate(GameObject go)
    {
        foreach (var c in go.m_Components.ToArray())
            if (go.activeInHierarchy) AwakeComponent(c);
        foreach (var t in go.m_Transform.m_Children.ToArray())
            if (t.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(t.m_GameObject);
    }

    static void Deactivate(GameObject go)
    {
        // Deactivation here only stops coroutines and sends no OnDisable, whereas Unity calls
        // OnDisable on the components of each object that goes inactive.
        foreach (var c in go.m_Components.ToArray())
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        foreach (var t in go.m_Transform.m_Children.ToArray())
            if (t.m_GameObject.m_ActiveSelf) Deactivate(t.m_GameObject);
    }

    internal static void ActiveChanged(GameObject go, bool was)
    {
        if (go.m_Template || go.m_Destroyed || s_Loading != null) return;
        bool now = go.activeInHierarchy;
        if (now && !was) Activate(go);
        else if (was && !now) Deactivate(go);
    }

    /// <summary>Awake (then OnEnable) every component not awoken yet on active live objects, in creation order.</summary>
    internal static void AwakeAll()
    {
        foreach (var go in s_All.ToArray())
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Awoken && !go.m_Destroyed && go.activeInHierarchy) AwakeComponent(c);
    }

    internal static List<Component> Collect(GameObject go, Type type, bool children, bool inactive, bool all)
    {
        var list = new List<Component>();
        CollectInto(go, type, children, inactive, all, list);
        return list;
    }

    static void CollectInto(GameObject go, Type type, bool children, bool inactive, bool all, List<Component> list)
    {
        if (children && !inactive && !go.activeInHierarchy) return;
        foreach (var c in go.m_Components)
            if (!c.m_Destroyed && type.IsInstanceOfType(c) && (all || list.Count == 0)) list.Add(c);
        if (children)
            foreach (var t in go.m_Transform.m_Children)
                if (all || list.Count == 0) CollectInto(t.m_GameObject, type, true, inactive, all, list);
    }

    internal static T[] Collect<T>(GameObject go, bool children, bool inactive, bool all) =>
        Collect(go, typeof(T), children, inactive, all).ConvertAll(c => (T)(object)c).ToArray();

    internal static Object Clone(Object original, Transform parent, bool hasPos, Vector3 pos, Quaternion rot)
    {
        if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
        if ((object)src == null)
        {
            var asset = original.CloneAsset();
            asset.m_Name = original.m_Name + "(Clone)";
            return asset;
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component, Component)>();
        GameObject root = Shell(src, null, map, pairs);
        foreach (var (s, d) in pairs) Ser.CopyFields(s, d, map, 0);
        root.m_Name = src.m_Name + "(Clone)";
        Transform rt = root.m_Transform;
        if (parent != null) rt.SetParent(parent, false);
        if (hasPos) { rt.position = pos; rt.rotation = rot; }
        if (!root.m_Template && root.activeInHierarchy) Activate(root);
        return original is Component ? map[original] : root;
    }

    static GameObject Shell(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(src.m_Name) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
        Transform t = go.m_Transform, st = src.m_Transform;
        t.localPosition = st.localPosition;
        t.localRotation = st.localRotation;
        t.localScale = st.localScale;
        if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
        map[src] = go;
        map[st] = t;
        foreach (var c in src.m_Components)
        {
            if (c is Transform || c.m_Destroyed) continue;
            var d = (Component)Activator.CreateInstance(c.GetType(), true);
            d.m_GameObject = go;
            go.m_Components.Add(d);
            map[c] = d;
            pairs.Add((c, d));
        }
        foreach (var child in st.m_Children) Shell(child.m_GameObject, t, map, pairs);
        return go;
    }

    internal static void DestroyLater(Object obj, float t)
    {
        if ((object)obj == null || obj.m_Destroyed) return;
        if (t <= 0) s_Pending.Add(obj);
        else s_Delayed.Add((obj, s_Time + t));
    }

    /// <summary>Carries out the Destroy calls waiting for the end of the frame (the player calls it after each command).</summary>
    public static void FlushDestroys()
    {
        while (s_Pending.Count > 0)
        {
            var list = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var o in list) DestroyNow(o);
        }
    }

    internal static void DestroyNow(Object o)
    {
        if ((object)o == null || o.m_Destroyed) return;
        if (o is GameObject go) DestroyObject(go);
        else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroying the transform component is not allowed.");
        else if (o is Component c) { DestroyComponent(c); c.m_GameObject.m_Components.Remove(c); }
        else o.m_Destroyed = true;
    }

    static void DestroyComponent(Component c)
    {
        if (c.m_Destroyed) return;
        // Only OnDestroy is sent; Unity first calls OnDisable on a component that is enabled and
        // active, then OnDestroy.
        if (c.m_Awoken) Send(c, "OnDestroy");
        if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
        c.m_Destroyed = true;
    }

    static void DestroyObject(GameObject go)
    {
        if (go.m_Dying) return;
        go.m_Dying = true;
        foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
        foreach (var t in go.m_Transform.m_Children.ToArray()) DestroyObject(t.m_GameObject);
        go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
        go.m_Transform.m_Parent = null;
        s_All.Remove(go);
        go.m_Destroyed = true;
    }

    /// <summary>Destroys every live object, so each OnDestroy runs.</summary>
    public static void Quit()
    {
        foreach (var go in s_All.ToArray())
            if (go.m_Transform.m_Parent == null) DestroyNow(go);
        FlushDestroys();
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var c = new Coroutine { m_Owner = owner };
        c.m_Stack.Push(routine);
        s_Coroutines.Add(c);
        Step(c);
        return c;
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
        foreach (var c in s_Coroutines)
            if (c.m_Owner == (object)owner) c.m_Done = true;
    }

    /// <summary>Runs the coroutine up to its next yield; a yielded IEnumerator runs nested, its parent resuming after it.</summary>
    static void Step(Coroutine c)
    {
        while (!c.m_Done)
        {
            IEnumerator top = c.m_Stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.m_Done = true; break; }
            if (c.m_Done) break;
            if (!more)
            {
                c.m_Stack.Pop();
                c.m_Done = c.m_Stack.Count == 0;
                continue;
            }
            if (top.Current is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
            c.m_Wait = top.Current;
            c.m_WaitFrame = s_Frame;
            c.m_WaitUntil = top.Current is WaitForSeconds w ? s_Time + w.m_Seconds : 0;
            return;
        }
        foreach (var other in s_Coroutines.ToArray())
            if (other.m_Wait == c && !other.m_Done && s_Frame > other.m_WaitFrame) Step(other);
    }

    static bool Ready(Coroutine c)
    {
        if (s_Frame <= c.m_WaitFrame) return false;
        switch (c.m_Wait)
        {
            case WaitForSeconds _: return s_Time >= c.m_WaitUntil - 1e-6;
            case Coroutine other: return other.m_Done;
            case AsyncOperation op: return op.isDone;
            case WWW www: return www.isDone;
            default: return true;
        }
    }

    internal static void AddInvoke(MonoBehaviour b, string name, float delay) => s_Invokes.Add((b, name, s_Time + delay, s_Frame));
    internal static void CancelInvoke(MonoBehaviour b) => s_Invokes.RemoveAll(i => i.b == (object)b);

    /// <summary>Runs one frame: main-thread actions, scene loads, Start, Update, coroutines, Invokes, destroys; game time advances 1/30 s.</summary>
    public static void Frame()
    {
        s_Frame++;
        s_Time = s_Frame * (double)FrameStep;
        while (s_MainThread.TryDequeue(out var action))
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        foreach (var op in s_Ops.ToArray())
        {
            if (!s_Ops.Remove(op)) continue;
            try { op.m_Run(); }
            catch (Exception e) { Debug.LogException(e); }
            op.Finish();
        }
        foreach (var c in s_StartQueue.ToArray())
        {
            if (!c.m_Destroyed && !c.m_GameObject.activeInHierarchy) continue;
            s_StartQueue.Remove(c);
            if (c.m_Destroyed) continue;
            c.m_Started = true;
            if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
        // Update is the only per-frame message sent; FixedUpdate and LateUpdate, which Unity also
        // calls each frame, are never sent by this loop.
        foreach (var go in s_All.ToArray())
            foreach (var c in go.m_Components.ToArray())
                if (c.m_Started && !c.m_Destroyed && go.activeInHierarchy) Send(c, "Update");
        foreach (var c in s_Coroutines.ToArray())
        {
            if (!c.m_Done && c.m_Owner.m_Destroyed) c.m_Done = true;
            if (!c.m_Done && Ready(c)) Step(c);
        }
        s_Coroutines.RemoveAll(c => c.m_Done);
        foreach (var inv in s_Invokes.ToArray())
        {
            if (inv.frame >= s_Frame || s_Time < inv.time - 1e-6 || !s_Invokes.Remove(inv) || inv.b.m_Destroyed) continue;
            if (FindMethod(inv.b.GetType(), inv.name) == null) Debug.LogError("Trying to Invoke method: " + inv.b.GetType().Name + "." + inv.name + " couldn't be called.");
            else Send(inv.b, inv.name);
        }
        foreach (var d in s_Delayed.ToArray())
            if (s_Time >= d.time - 1e-6 && s_Delayed.Remove(d)) DestroyNow(d.o);
        FlushDestroys();
    }

    internal static void Print(string line)
    {
        lock (s_Methods)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }
    }
}

public sealed class WaitForSeconds
{
    internal float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public sealed class Coroutine
{
    internal MonoBehaviour m_Owner;
    internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
    internal object m_Wait;
    internal int m_WaitFrame;
    internal double m_WaitUntil;
    internal bool m_Done;
}

/// <summary>Done at once, or (scene loads) carried out at the start of the next frame.</summary>
public class AsyncOperation
{
    internal Action m_Run;
    public bool isDone { get; private set; }

    internal AsyncOperation(Action run)
    {
        m_Run = run;
        isDone = run == null;
        if (run != null) Engine.s_Ops.Add(this);
    }

    internal void Finish()
    {
        isDone = true;
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (gameObject.activeInHierarchy) return Engine.StartCoroutine(this, routine);
        Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
        return null;
    }

    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
    public void StopAllCoroutines() => Engine.StopCoroutines(this);
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    public void CancelInvoke() => Engine.CancelInvoke(this);
}

public static class Time
{
    public static float time => (float)Engine.s_Time;
    /// <summary>
    /// deltaTime is always the fixed step of 1/30 s, and realtimeSinceStartup below is game time,
    /// not the wall-clock time Unity measures.
    /// </summary>
    public static float deltaTime => Engine.FrameStep;
    public static float realtimeSinceStartup => (float)Engine.s_Time;
    public static int frameCount => Engine.s_Frame;
}

public static class Debug
{
    public static void Log(object message) => Engine.Print(message == null ? "Null" : message.ToString());
    public static void LogWarning(object message) => Log("Warning: " + message);
    /// <summary>
    /// Warnings and errors are plain stdout lines told apart only by their prefix, unlike Unity,
    /// which logs them under their own log types.
    /// </summary>
    public static void LogError(object message) => Log("Error: " + message);

    /// <summary>One line: "Exception: Type: message (at Class.Method)", the method being the innermost one outside System.</summary>
    public static void LogException(Exception e)
    {
        var f = Array.Find(new StackTrace(e).GetFrames(), x => !(x.GetMethod()?.DeclaringType?.Namespace ?? "").StartsWith("System") && x.GetMethod()?.DeclaringType != null);
        Type t = f?.GetMethod().DeclaringType;
        string where = t == null ? "" : t.Name.StartsWith("<") && t.DeclaringType != null
            ? " (at " + t.DeclaringType.Name + "." + t.Name.Substring(1, Math.Max(0, t.Name.IndexOf('>') - 1)) + ")" : " (at " + t.Name + "." + f.GetMethod().Name + ")";
        Log("Exception: " + e.GetType().Name + ": " + e.Message + where);
    }
}
