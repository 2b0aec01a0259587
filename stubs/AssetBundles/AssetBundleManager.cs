// Stand-in for Unity's AssetBundleManager sample: assets come from what the player's content registers
// (no bundle files); every load ends on a later frame, in the order it was asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }

    internal class AssetBundleQueuedOperation : AssetBundleLoadOperation
    {
        internal int m_Frame = Time.frameCount;
        internal Action<AssetBundleQueuedOperation> m_Start;
        internal bool m_Done;
        internal AsyncOperation m_Level;

        public override bool IsDone()
        {
            return m_Done && (m_Level == null || m_Level.isDone);
        }
    }

    // Runs the queued operations from its Update, as the real manager's object does.
    internal class AssetBundleRunner : MonoBehaviour
    {
        void Update()
        {
            AssetBundleManager.Pump();
        }
    }

    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, UnityEngine.Object> m_Assets = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Queue<AssetBundleQueuedOperation> m_Queue = new Queue<AssetBundleQueuedOperation>();
        private static AssetBundleRunner m_Runner;
        private static AsyncOperation m_Loading;

        public static bool IsInitialized { get; private set; }

        public static void Register(string bundle, string asset, UnityEngine.Object obj)
        {
            m_Assets[bundle + "/" + asset] = obj;
        }

        // There are no bundle files to read.
        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            // The bundles are what the player's content registers; there is no folder to read.
        }

        public static AssetBundleLoadOperation Initialize()
        {
            return Later(op => IsInitialized = true);
        }

        public static AssetBundleLoadOperation LoadAssetAsync(string bundle, string asset, Type type, Action<UnityEngine.Object> callback)
        {
            return Later(op =>
            {
                UnityEngine.Object obj;
                if (!m_Assets.TryGetValue(bundle + "/" + asset, out obj))
                    Debug.LogError("AssetBundleManager: no asset " + asset + " in bundle " + bundle);
                if (callback != null)
                    callback(obj);
            });
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string bundle, string level, bool isAdditive)
        {
            return Later(op => m_Loading = op.m_Level = SceneManager.LoadSceneAsync(level, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        // Operations end on a later frame than the one they were asked in, one by one; a level load holds back the rest until it is done.
        internal static void Pump()
        {
            while (m_Queue.Count > 0 && (m_Loading == null || m_Loading.isDone) && m_Queue.Peek().m_Frame < Time.frameCount)
            {
                AssetBundleQueuedOperation op = m_Queue.Dequeue();
                op.m_Done = true;
                op.m_Start(op);
            }
        }

        private static AssetBundleQueuedOperation Later(Action<AssetBundleQueuedOperation> start)
        {
            AssetBundleQueuedOperation op = new AssetBundleQueuedOperation { m_Start = start };
            m_Queue.Enqueue(op);
            if (m_Runner == null)
            {
                GameObject go = new GameObject("AssetBundleManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                m_Runner = go.AddComponent<AssetBundleRunner>();
            }
            return op;
        }
    }

    public class Utility
    {
        public static string GetPlatformName()
        {
            return OperatingSystem.IsWindows() ? "StandaloneWindows" : OperatingSystem.IsMacOS() ? "StandaloneOSX" : "StandaloneLinux";
        }
    }
}
