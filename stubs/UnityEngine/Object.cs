// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and Transform.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    static int s_NextId;
    internal int m_Id = Interlocked.Increment(ref s_NextId);
    internal bool m_Destroyed;
    internal string m_Name = "";

    public string name
    {
        get { return this is Component c ? c.gameObject.m_Name : m_Name; }
        set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
    }

    public int GetInstanceID() => m_Id;
    public override bool Equals(object other) => other is Object o ? Same(this, o) : other == null && m_Destroyed;

    static bool Same(Object a, Object b)
    {
        if ((object)a == null || (object)b == null) return ((object)a == null || a.m_Destroyed) && ((object)b == null || b.m_Destroyed);
        return ReferenceEquals(a, b);
    }

    public static bool operator ==(Object a, Object b) => Same(a, b);
    public static bool operator !=(Object a, Object b) => !Same(a, b);
    public static implicit operator bool(Object o) => (object)o != null && !o.m_Destroyed;

    internal virtual Object CloneAsset()
    {
        var copy = (Object)Activator.CreateInstance(GetType(), true);
        Ser.CopyFields(this, copy, null, 0);
        return copy;
    }

    public static Object Instantiate(Object original) => Engine.Clone(original, null, false, default, default);
    public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, default, default);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, position, rotation);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Clone(original, parent, true, position, rotation);
    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

    public static void Destroy(Object obj, float t = 0f) => Engine.DestroyLater(obj, t);
    public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target is Component c ? c.gameObject : target as GameObject;
        if ((object)go == null || go.m_Template) return;
        if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        else go.m_Scene = SceneManager.DontDestroyScene;
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object FindObjectOfType(Type type)
    {
        foreach (var go in Engine.LiveObjects())
        {
            if (!go.activeInHierarchy) continue;
            if (type.IsInstanceOfType(go)) return go;
            var c = go.GetComponent(type);
            if (c != null) return c;
        }
        return null;
    }
}

/// <summary>
/// Unity's PrimitiveType also has Sphere, Capsule, Cylinder, Plane and Quad; this stub has only
/// Cube.
/// </summary>
public enum PrimitiveType { Cube }

public sealed class GameObject : Object
{
    internal List<Component> m_Components = new List<Component>();
    internal Transform m_Transform;
    internal bool m_ActiveSelf = true, m_Template, m_Dying;
    internal SceneData m_Scene;
    /// <summary>
    /// Any int is accepted here, while Unity reports an error for a layer outside 0 to 31.
    /// </summary>
    public int layer;
    /// <summary>
    /// Any string can be assigned here, while Unity throws when the tag is not defined in its tag
    /// list.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name, params Type[] components)
    {
        m_Name = name;
        m_Template = Engine.BuildingTemplates;
        m_Transform = new Transform { m_GameObject = this };
        m_Components.Add(m_Transform);
        if (!m_Template) Engine.Register(this);
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => m_Transform;
    public bool activeSelf => m_ActiveSelf;
    public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (value == m_ActiveSelf) return;
        bool was = activeInHierarchy;
        m_ActiveSelf = value;
        Engine.ActiveChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        Ser.FillNulls(c, 0);
        if (!m_Template && activeInHierarchy) Engine.AwakeComponent(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => m_Components.Find(c => !c.m_Destroyed && type.IsInstanceOfType(c));
    public T[] GetComponents<T>() => Engine.Collect<T>(this, false, false, true);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Collect<T>(this, true, includeInactive, true);

    public T GetComponentInChildren<T>(bool includeInactive)
    {
        var a = Engine.Collect(this, typeof(T), true, includeInactive, false);
        return a.Count > 0 ? (T)(object)a[0] : default(T);
    }

    public T GetComponentInParent<T>()
    {
        for (var t = m_Transform; t != null; t = t.m_Parent)
        {
            var c = t.m_GameObject.activeInHierarchy ? t.m_GameObject.GetComponent(typeof(T)) : null;
            if (c != null) return (T)(object)c;
        }
        return default(T);
    }

    public void SendMessage(string methodName) => Engine.SendMessage(this, methodName);

    /// <summary>
    /// The cube gets only a MeshRenderer and a BoxCollider here, while Unity's cube also gets a
    /// MeshFilter.
    /// </summary>
    public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString(), typeof(MeshRenderer), typeof(BoxCollider));
}

public class Component : Object
{
    internal GameObject m_GameObject;
    internal bool m_Awoken, m_Started;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject.m_Transform;
    public string tag { get { return m_GameObject.tag; } }

    public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
}

public class Behaviour : Component { }

public class Transform : Component
{
    internal Transform m_Parent;
    internal List<Transform> m_Children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get { return m_Parent; } }
    public Transform root => m_Parent == null ? this : m_Parent.root;
    public int childCount => m_Children.Count;
    public Transform GetChild(int index) => m_Children[index];

    public Vector3 position
    {
        get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
        set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
        set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
    }

    public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
    public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
    public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 p)
    {
        p = localRotation * Vector3.Scale(localScale, p) + localPosition;
        return m_Parent == null ? p : m_Parent.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        p = Quaternion.Inverse(localRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition);
        return Vector3.Scale(p, Inv(localScale));
    }

    static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
    public void LookAt(Transform target) => LookAt(target.position);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 d = worldPosition - position;
        if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent) return;
        for (var t = p; t != null; t = t.m_Parent)
            if (t == this) { Debug.LogError("Cannot make a Transform a child of itself."); return; }
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        bool was = m_GameObject.activeInHierarchy;
        var oldScene = root.m_GameObject.m_Scene;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        if (p != null) p.m_Children.Add(this);
        else m_GameObject.m_Scene = oldScene;
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = Vector3.Scale(scale, Inv(p == null ? Vector3.one : p.lossyScale));
        }
        Engine.ActiveChanged(m_GameObject, was);
    }

    /// <summary>A child by name, or by a path of names ("a/b"); inactive children too.</summary>
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (var part in n.Split('/'))
            if ((t = t.m_Children.Find(c => c.m_GameObject.m_Name == part)) == null) return null;
        return t;
    }

    public void SetSiblingIndex(int index)
    {
        if (m_Parent == null) return;
        var list = m_Parent.m_Children;
        list.Remove(this);
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }
}
