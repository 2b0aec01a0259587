/*
 * Wraps an asset bundle manager as a lazily created, persistent singleton. Start points the
 * manager at the platform's AssetBundles folder and runs its initialization, and IsInitialized
 * reports when that is done. LoadAssetAsync and LoadLevelAsync pass straight through to the
 * manager and return its load operation. JSON and CSV files under StreamingAssets are fetched with
 * WWW in coroutines and delivered through callbacks, with a default or empty result on failure.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;

namespace WarGame
{
    //リソース管理
    public class AssetLoader : MonoBehaviour
    {
        public delegate void FOnItemLoaded<T>(T item);

        public class ResDesc
        {
            //AB格納場所
            public string m_BundleName;
            //AB名
            public string m_AssetName;
        }

        protected Dictionary<int, ResDesc> m_ResLookup;
     
        protected static AssetLoader m_Instance;
       
        private AssetLoader()
        {
            m_Instance = this;
        }

        /// <summary>
        /// On first access with no loader, this creates a persistent "AssetLoader" GameObject.
        /// Awake on the new component sets m_Instance as well.
        /// </summary>
        public static AssetLoader Instance
        {
            get
            {
                if (!m_Instance)
                {
                    GameObject instanceObj = new GameObject("AssetLoader");
                    m_Instance = instanceObj.AddComponent<AssetLoader>();
                    DontDestroyOnLoad(instanceObj);
     
                }
                return m_Instance;
            }
        }
        //AB集団阻害済然りや否や
        public bool IsInitialized
        {
            get
            {
                return AssetBundles.AssetBundleManager.IsInitialized;

            }

        }

        void Awake()
        {
            // Clears Unity's cached asset bundles every time a loader wakes.
            Caching.ClearCache();
            m_Instance = this;
            m_ResLookup = new Dictionary<int, ResDesc>();
        }

        IEnumerator Start()
        {
            //AB実行場所を設定

            AssetBundles.AssetBundleManager.SetSourceAssetBundleDirectory(
                "/AssetBundles/" + AssetBundles.Utility.GetPlatformName() + "/");
            //AB集団文件構成
            var request = AssetBundles.AssetBundleManager.Initialize();
            // When Initialize returns no operation there is nothing to wait on.
            if (request != null)
                yield return StartCoroutine(request);
        }

        public ResDesc GetResDesc (int resid)
        {
            ResDesc resdesc;
            // Returns null for an unknown id instead of throwing.
            if (m_ResLookup.TryGetValue(resid, out resdesc))
                return resdesc;
            return null;
        }
        
        static string GetStreamingAssetsPath()
        {
            if (Application.isWebPlayer)
            {
                return System.IO.Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets/";
            }
            else if (Application.isMobilePlatform || Application.isConsolePlatform)
            {
                return Application.streamingAssetsPath + "/";
            }
            else // For standalone player.
            {
                return "file://" + Application.streamingAssetsPath + "/";
            }
        }

        public AssetBundles.AssetBundleLoadOperation LoadAssetAsync(string bundleName, string assetName, Action<UnityEngine.Object> fOnLoaded)
        {
            return AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(UnityEngine.Object),fOnLoaded);
        }

        public AssetBundles.AssetBundleLoadOperation LoadLevelAsync
            (string bundleName, string levelName, bool isAdditive)
        {
            return AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, levelName, isAdditive);
        }
        
        IEnumerator _LoadJSON<T>
            (string jsonFname, FOnItemLoaded<T> fOnloaded)
        {
            string url = GetStreamingAssetsPath();
            UnityEngine.WWW download = new UnityEngine.WWW(url + jsonFname);
            yield return download;

            // Success needs an empty or null error and a finished download. Any failure falls
            // through to the default(T) callback, e.g. null for a class type.
            if (download.error == null || download.error == string.Empty)
            {
                if (download.isDone)
                {

                    T item = JsonUtility.FromJson<T>(download.text);
                    
                    fOnloaded(item);

                    yield break;
                }

            }


            // Reached on every failure path, so fOnloaded runs exactly once per request.
            fOnloaded(default (T));

        }

        IEnumerator _LoadCSV
            (string csvFname, FOnItemLoaded<string[]> fOnloaded)
        {
            string url = GetStreamingAssetsPath();
            UnityEngine.WWW download = new WWW(url + csvFname);
            yield return download;

            if ((download.error == null || download.error == string.Empty) && download.isDone)
            {

                   // The text is encoded to UTF-8 bytes and read line by line. Each line is split
                   // on commas with no quote handling, and the callback runs once per line, e.g.
                   // "a,b" gives ["a","b"].
                   StreamReader stream = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(download.text)));

                   while (!stream.EndOfStream)

                   {
                      string line = stream.ReadLine();
                      string[] fields = line.Split(',');
                      fOnloaded(fields);
                    }

             }
             else
             {
               // On failure the callback runs once with an empty array. Callers can tell this
               // apart from a line, because Split always yields at least one field.
               fOnloaded(new string[0]);
             }

         }
        /// <summary>
        /// The coroutine runs on the caller's MonoBehaviour, so it stops if that object is disabled
        /// or destroyed. LoadJSONAsync runs on the loader instead.
        /// </summary>
        public void LoadCSVAsync(MonoBehaviour mono, string csvFname, FOnItemLoaded<string[]> fOnLoaded)
        {
            mono.StartCoroutine(_LoadCSV(csvFname, fOnLoaded));
        }

        public void LoadJSONAsync<T>(string jsonFname, FOnItemLoaded<T> fOnloaded)
        {
            StartCoroutine(_LoadJSON<T>(jsonFname, fOnloaded));
        }
    }
}
