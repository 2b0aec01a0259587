/*
 * Keeps one persistent app object that boots the game. Awake sets the singleton, the screen
 * settings and the ads. Start waits until assets, game data and the banner component are ready,
 * then starts matchmaking, stats, rewarded video, SDK sign-in and the lobby load. Scene switches
 * go through LoadSceneAsync or UnloadSceneAsync, which park a one-shot callback in a field. The
 * SceneManager handlers then update the current scene, clear the lobby loading flag, and run and
 * clear that callback. With one slot per direction, a second request made before the first
 * completes replaces the earlier callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using WarGame;
using GoogleMobileAds.Api;
using UniSDK;

public class ClientApp : MonoBehaviour
{
    public static ClientApp Instance;
    //Key
    public const string DATA_KEY_PLAYER = "Nemesis_PlayerData";
    public const string DATA_KEY_SAVE = "Nemesis_GameSave";
    //SceneName
    public enum SceneName
    {
        Start_0,
        Lobby_1,
        Formation_2,
        Battle_3,
    }

    public delegate void SceneChangeEvent();

    //状態
    private SceneChangeEvent m_SceneLoadEvent;
    private SceneChangeEvent m_SceneUnloadEvent;
    //現在のシーン
    private SceneName _curScene = SceneName.Lobby_1;
    public SceneName CurScene { get { return _curScene; } }
    
    //成果を判断　成果があったかとＧＰＧＳに入ったか。
    public bool AuthReturn { get; private set; }
    public bool AuthSuccess { get; private set; }
    

    private void Awake()
    {
        // Any later copy destroys its own GameObject and returns, so the scene event subscriptions
        // below are made only once.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<AssetLoader>();

        SceneManager.sceneLoaded += SceneLoadEvent;
        SceneManager.sceneUnloaded += SceneUnloadEvent;

        //resolution and orientation setting
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Application.targetFrameRate = 30;

        //MobileAds初
        string appId = "ADMOB_APP_ID_PLACEHOLDER";
        MobileAds.Initialize(appId);
    }

    void Start ()
    {
        StartCoroutine(WaitInit());
     }

    private void OnDestroy()
    {
        // A later copy destroyed in Awake leaves the live instance's save and SDK alone.
        if (Instance != this)
            return;
        // Before the lobby has loaded there are no stats to upload yet.
        if (GameStats.Instance != null)
            GameStats.Instance.GameSaveUpload();
        GameSDK.ShutDown();
    }

    /// <summary>
    /// we should wait for all data initialized.
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitInit()
    {
        // Polls once per frame, and the lobby never loads if any of the three never becomes ready.
        while (!AssetLoader.Instance.IsInitialized || !GameData.DataManger.IsInit || BannerCompoent.Instance == null)
            yield return null;

        LoadLobbyUI();
        // Both flags stay false until the GameSDK.Init callback answers, so AuthReturn tells
        // callers whether sign-in has replied at all.
        AuthReturn = false;
        AuthSuccess = false;
        // GameStats is added before GameSDK.Init because that callback calls its download methods.
        gameObject.AddComponent<GameMatchMaking>();
        gameObject.AddComponent<GameStats>();
        rewardBasedVideoCompoent.InterstitialAd.RequestRewardBasedVideo();
        GameSDK.Init(delegate (bool success)
        {
            AuthReturn = true;
            AuthSuccess = success;

            // Cloud save and leaderboard downloads are skipped in the Windows editor. Elsewhere
            // they run whether or not sign-in succeeded.
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                GameStats.Instance.GameSaveDownload();
                GameStats.Instance.LeaderboardDownload();
            }

        });

        LoadSceneAsync(SceneName.Lobby_1, delegate ()
        {
            LobbyControl.Instance.Init();
        });

    }

    private void LoadLobbyUI()
    {
        // With no LobbyControl yet, the UIRoot prefab is loaded from the "lobbyui" bundle and
        // placed at y = 100. The callback marks the lobby as loading right after instantiating it.
        if (LobbyControl.Instance == null)
        {
            AssetLoader.Instance.LoadAssetAsync("lobbyui", EnumClass.WindowPrefabName.UIRoot.ToString(),
           delegate (Object prefab)
           {
               GameObject uiobj = Instantiate(prefab) as GameObject;
               uiobj.name = "UIRoot";
               uiobj.transform.localPosition = new Vector3(0, 100, 0);
               LobbyControl.Instance.IsLoading = true;
           });
        }else
        {
            LobbyControl.Instance.Init();
        }
    }

    /// <summary>
    /// Stores _event as the single pending load callback, replacing any earlier one, and loads the
    /// scene named by the enum value from the "scence" bundle. SceneLoadEvent runs the callback.
    /// </summary>
    public void LoadSceneAsync(SceneName _scene, SceneChangeEvent _event, LoadSceneMode _mode = LoadSceneMode.Single)
    {
        m_SceneLoadEvent = _event;
        string sceneName = _scene.ToString();
        AssetLoader.Instance.LoadLevelAsync("scence", sceneName, _mode == LoadSceneMode.Additive);
    }

    IEnumerator LoadScene(SceneName _scene, LoadSceneMode _mode = LoadSceneMode.Single)
    {
        LobbyControl.Instance.IsLoading = true;
        yield return SceneManager.LoadSceneAsync((int)_scene, _mode);
    }

    private void SceneLoadEvent(Scene _scene, LoadSceneMode _mode)
    {
        // Loaded scene names must match SceneName members exactly, e.g. "Battle_3". Enum.Parse
        // throws for any other name.
        _curScene = (SceneName)System.Enum.Parse(typeof(SceneName), _scene.name);

        if(LobbyControl.Instance)
        {
            LobbyControl.Instance.IsLoading = false;
        }

        if(GameStats.Instance != null)
        {
            // Every scene load uploads the save, so progress is pushed on each transition.
            GameStats.Instance.GameSaveUpload();
        }

        switch (_curScene)
        {
            case SceneName.Start_0:
                break;
            case SceneName.Lobby_1:
                if (BannerCompoent.Instance != null)
                    BannerCompoent.Instance.RequestBanner(AdSize.IABBanner, AdPosition.Bottom);
                break;
            case SceneName.Formation_2:
                if (BannerCompoent.Instance != null)
                    BannerCompoent.Instance.RequestBanner(AdSize.Banner, AdPosition.TopRight);
                break;
            case SceneName.Battle_3:
                InterstitialAdCompoement.InterstitialAd.RequestInterstitial();
                if(BannerCompoent.Instance != null)
                   BannerCompoent.Instance.RequestBanner(AdSize.Banner, AdPosition.TopRight);
                break;
        }

        // Cleared after running so a load that arrives without a new callback does not repeat it.
        if (m_SceneLoadEvent != null)
            m_SceneLoadEvent();
        m_SceneLoadEvent = null;
    }

    public void UnloadSceneAsync(SceneChangeEvent _event)
    {
        // With one scene or fewer there is nothing to unload, so the callback is dropped without
        // running.
        if (SceneManager.sceneCount <= 1)
            return;
        m_SceneUnloadEvent = _event;
        StartCoroutine(Unloadscene());
    }
    
    IEnumerator Unloadscene()
    {
        LobbyControl.Instance.IsLoading = true;
        // The scene at the highest index, sceneCount - 1, is the one unloaded.
        yield return SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
    }

    private void SceneUnloadEvent(Scene _scene)
    {
        // Unlike SceneLoadEvent, this takes the current scene from the active scene's build index,
        // so enum values must equal build indices, e.g. Battle_3 at index 3.
        _curScene = (SceneName)SceneManager.GetActiveScene().buildIndex;
        if (LobbyControl.Instance)
        {
            LobbyControl.Instance.IsLoading = false;
        }

        if (m_SceneUnloadEvent != null)
            m_SceneUnloadEvent();
        m_SceneUnloadEvent = null;
    }
    
    public void BackToLobby()
    {
        Debug.Log("Back to lobby");
        // Lobby windows are closed before the single-mode lobby load. The callback then restarts
        // the lobby music and reopens the lobby UI.
        LobbyControl.Instance.CloseLobbyWindow(EnumClass.CloseUIEvent.ClossAll);

        LoadSceneAsync(SceneName.Lobby_1, delegate ()
        {
            AudioManagement.Instance.PlayBGM(AudioManagement.BGMAudio.Lobby, 0f);
            LobbyControl.Instance.OpenLobbyUI(false, 0f);
        });
    }
}
