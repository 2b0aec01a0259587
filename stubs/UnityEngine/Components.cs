// Stand-in for the Unity engine: attributes, plain components and assets that keep the values set on them, Application and Screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName; }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type type0) { m_Type0 = type0; }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

    public static ScriptableObject CreateInstance(Type type)
    {
        var o = (ScriptableObject)Activator.CreateInstance(type, true);
        Ser.FillNulls(o, 0);
        return o;
    }
}

public class Sprite : Object { }

public class Material : Object
{
    readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

    public Material() { }
    public Material(Material source) { m_Name = source.m_Name; foreach (var p in source.m_Props) m_Props[p.Key] = p.Value; }
    public Color color { set { SetColor("_Color", value); } }
    public void SetColor(string name, Color value) => m_Props[name] = value;
    public void SetVector(string name, Vector4 value) => m_Props[name] = value;
    internal override Object CloneAsset() => new Material(this);
}

public class AudioClip : Object
{
    [SerializeField] float m_Length;

    public float length => m_Length;
    public static AudioClip Create(string name, float length) => new AudioClip { m_Name = name, m_Length = length };
}

public class Renderer : Component
{
    public bool enabled = true;
    [SerializeField] Material[] m_Materials = new Material[0];
    [NonSerialized] bool m_Instanced;

    public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }
    public Material sharedMaterial { set { sharedMaterials = new[] { value }; } }
    public Material[] materials { get { Instance(); return sharedMaterials; } }

    /// <summary>Like Unity, the first use of materials gives this renderer its own copies.</summary>
    void Instance()
    {
        if (m_Instanced) return;
        m_Instanced = true;
        for (int i = 0; i < m_Materials.Length; i++)
            if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
    }
}

public class MeshRenderer : Renderer { }

public class SpriteRenderer : Renderer
{
    public Color color = Color.white;
}

public class Collider : Component
{
    public bool enabled = true;
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
}

public enum ForceMode { VelocityChange = 2 }

/// <summary>Keeps its velocity; no body moves.</summary>
public class Rigidbody : Component
{
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode) => velocity = velocity + force;
}

public class Collision
{
    public GameObject gameObject { get; }
    public Transform transform => gameObject.transform;
}

/// <summary>Alive for duration seconds of game time after Play (or after its object becomes active).</summary>
public class ParticleSystem : Component
{
    public float duration = 1f;
    [NonSerialized] double m_End = -1;

    void OnEnable() { Play(); }
    public void Play() => m_End = Engine.s_Time + duration;
    public bool isPlaying => Engine.s_Time < m_End - 1e-6;
    public bool IsAlive() => isPlaying;
}

public class TextMesh : Component
{
    public string text = "";
}

/// <summary>isPlaying stays true for length seconds of game time after Play.</summary>
public class Animation : Behaviour
{
    public float length = 1f;
    [NonSerialized] double m_End = -1;

    public bool Play() { m_End = Engine.s_Time + length; return true; }
    public bool isPlaying => Engine.s_Time < m_End - 1e-6;
}

public class Camera : Behaviour
{
    public static Camera main
    {
        get
        {
            foreach (var go in Engine.LiveObjects())
            {
                var c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                if (c != null) return c;
            }
            return null;
        }
    }
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public bool loop, isPlaying;

    /// <summary>
    /// isPlaying set here stays true until code sets it false; in Unity it turns false by itself
    /// when a clip that does not loop finishes.
    /// </summary>
    public void Play() => isPlaying = true;
    public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
    /// <summary>
    /// Besides the error for a null clip, this stub plays nothing and ignores volumeScale, whereas
    /// Unity plays the clip once at that volume.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip."); }
}

public class Canvas : Behaviour
{
    public int sortingOrder;
}

public class CanvasGroup : Behaviour
{
    public float alpha = 1f;
    public bool blocksRaycasts = true;
}

public struct LayerMask
{
    static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ocean", "Block", "Bullet" };

    /// <summary>Unity's built-in layers, then Ocean 8, Block 9, Bullet 10; any other name gets the next number, kept for the run.</summary>
    public static int NameToLayer(string layerName)
    {
        if (string.IsNullOrEmpty(layerName)) return -1;
        lock (s_Names)
        {
            // Unity returns -1 for a name that no layer has; this stub instead appends any unknown
            // name and returns its new index, so only a null or empty name gives -1.
            if (!s_Names.Contains(layerName)) s_Names.Add(layerName);
            return s_Names.IndexOf(layerName);
        }
    }
}

public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13 }

public static class Application
{
    /// <summary>
    /// Always LinuxPlayer, whatever the host; Unity reports the platform the player actually runs
    /// on.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    public static bool isMobilePlatform => false;
    public static bool isConsolePlatform => false;
    public static bool isWebPlayer => false;
    public static string absoluteURL => "";
    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static string persistentDataPath => Path.GetFullPath(Engine.SaveFolder);
    public static int targetFrameRate { get; set; } = -1;
    // The device's language stands on the environment's LANG: zh_* is Chinese, anything else English.
    public static SystemLanguage systemLanguage => (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("zh_") ? SystemLanguage.Chinese : SystemLanguage.English;
}

public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }

public static class Screen
{
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    public static bool autorotateToLandscapeLeft { get; set; } = true;
    public static bool autorotateToLandscapeRight { get; set; } = true;
    public static bool autorotateToPortrait { get; set; } = true;
    public static bool autorotateToPortraitUpsideDown { get; set; } = true;
}

public static class Caching
{
    /// <summary>
    /// Clears nothing and always returns true; Unity empties its asset cache.
    /// </summary>
    public static bool ClearCache() => true;
}
