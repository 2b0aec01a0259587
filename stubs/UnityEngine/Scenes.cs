// Stand-in for the Unity engine: scenes (UnityEngine.SceneManagement), built through Engine.SceneContent.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

internal sealed class SceneData
{
    public string name;
    public int buildIndex;
}

public struct Scene
{
    internal SceneData m_Data;
    internal Scene(SceneData data) { m_Data = data; }

    public string name => m_Data?.name;
    public int buildIndex => m_Data == null ? -1 : m_Data.buildIndex;
}

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
    internal static SceneData s_Active;
    internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static event Action<Scene> sceneUnloaded;

    public static int sceneCount => s_Loaded.Count;
    public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
    public static Scene GetActiveScene() => new Scene(s_Active);

    /// <summary>Loads at once: a Single load first destroys every root object not kept by DontDestroyOnLoad.</summary>
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

    /// <summary>The load happens at the start of the next frame.</summary>
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        if (Array.IndexOf(Engine.SceneNames, sceneName) < 0) { NotInBuild(sceneName); return null; }
        return new AsyncOperation(() => Load(sceneName, mode));
    }

    public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);

    public static AsyncOperation UnloadSceneAsync(Scene scene)
    {
        var d = scene.m_Data;
        if (d == null || !s_Loaded.Contains(d) || s_Loaded.Count <= 1)
        {
            Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported.");
            return null;
        }
        return new AsyncOperation(() => Unload(d));
    }

    static string NameOf(int index) => index >= 0 && index < Engine.SceneNames.Length ? Engine.SceneNames[index] : "#" + index;
    static void NotInBuild(string name) => Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");

    static void DestroyRoots(SceneData scene, bool allButKept)
    {
        foreach (var go in Engine.LiveObjects())
            if (go.transform.parent == null && (allButKept ? go.m_Scene != DontDestroyScene : go.m_Scene == scene))
                Engine.DestroyNow(go);
    }

    /// <summary>
    /// LoadScene runs this at once, so the new scene's objects exist when that call returns; Unity
    /// finishes such a load only in the next frame.
    /// </summary>
    static void Load(string name, LoadSceneMode mode)
    {
        int index = Array.IndexOf(Engine.SceneNames, name);
        if (index < 0) { NotInBuild(name); return; }
        if (mode == LoadSceneMode.Single)
        {
            DestroyRoots(null, true);
            var old = s_Loaded.ToArray();
            s_Loaded.Clear();
            s_Active = null;
            foreach (var s in old) Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
        }
        var scene = new SceneData { name = name, buildIndex = index };
        s_Loaded.Add(scene);
        if (s_Active == null) s_Active = scene;
        Engine.s_Loading = scene;
        try { Engine.SceneContent?.Invoke(name); }
        catch (Exception e) { Debug.LogException(e); }
        finally { Engine.s_Loading = null; }
        Engine.AwakeAll();
        Raise(() => sceneLoaded?.Invoke(new Scene(scene), mode));
    }

    static void Unload(SceneData scene)
    {
        if (!s_Loaded.Contains(scene)) return;
        DestroyRoots(scene, false);
        s_Loaded.Remove(scene);
        if (s_Active == scene) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        Raise(() => sceneUnloaded?.Invoke(new Scene(scene)));
    }

    static void Raise(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e); }
    }
}
