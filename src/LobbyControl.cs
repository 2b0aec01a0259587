/*
 * Owns the lobby menu and its windows. Init sets the player's name and shows the menu, and a
 * delayed menu show runs as a coroutine that any later switch cancels. Each window prefab is
 * loaded once and kept in Dic_Window for reuse, and requests arriving during the load share it.
 * List_Open orders the tracked windows so RemoveLobbyWindow can make the newest remaining one
 * current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on the UIRoot prefab of bundle "lobbyui": holds the lobby menu and every window opened
/// under it, and survives scene loads.
/// </summary>
public class LobbyControl : MonoBehaviour
{
    public static LobbyControl Instance { get; private set; }

    public GameObject Root_LobbyMenu;

    public bool IsLoading { get; set; }
    public WindowBase CurrentOpenWindow { get; set; }

    public PlayerData pData_Self;
    public PlayerData pData_Enemy;

    private Dictionary<EnumClass.WindowPrefabName, WindowBase> Dic_Window = new Dictionary<EnumClass.WindowPrefabName, WindowBase>();
    private Dictionary<EnumClass.WindowPrefabName, Action<WindowBase>> Dic_Loading = new Dictionary<EnumClass.WindowPrefabName, Action<WindowBase>>();
    // Names of the open windows, oldest first.
    private List<EnumClass.WindowPrefabName> List_Open = new List<EnumClass.WindowPrefabName>();
    private Coroutine Co_Menu;

    void Awake()
    {
        // A copy made on a later scene load destroys itself, so the first instance and its windows
        // stay the only ones.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        pData_Self = new PlayerData();
        pData_Enemy = new PlayerData();
        // The menu stays hidden until Init or OpenLobbyUI shows it.
        Root_LobbyMenu.SetActive(false);
    }

    public void Init()
    {
        // Without a match-making player, the name stays whatever the new PlayerData holds.
        if (GameMatchMaking.Instance != null && GameMatchMaking.Instance.PlayerSelf != null)
            pData_Self.Name = GameMatchMaking.Instance.PlayerSelf.GetDisplayTitle();
        IsLoading = false;
        OpenLobbyUI(false);
        AudioManagement.Instance.PlayBGM(AudioManagement.BGMAudio.Lobby);
        Debug.Log("Lobby ready, player: " + pData_Self.Name);
    }

    /// <summary>
    /// In battle (true) the UI stays for the battle windows and the lobby menu is hidden; back in
    /// the lobby (false) the menu shows after the delay.
    /// </summary>
    public void OpenLobbyUI(bool _isBattle, float _delay = 0)
    {
        // This cancels a pending delayed show so it cannot reopen the menu after a newer call. For
        // example, OpenLobbyUI(false, 2) followed within 2 seconds by OpenLobbyUI(true) leaves the
        // menu hidden.
        if (Co_Menu != null)
            StopCoroutine(Co_Menu);
        Co_Menu = null;
        if (_isBattle || _delay <= 0)
            ShowMenu(!_isBattle);
        else
            Co_Menu = StartCoroutine(WaitShowMenu(_delay));
    }

    // Every caller passes false; the menu is hidden either way.
    public void CloseLobbyUI(bool _isBattle)
    {
        if (Co_Menu != null)
            StopCoroutine(Co_Menu);
        Co_Menu = null;
        ShowMenu(false);
    }

    IEnumerator WaitShowMenu(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        Co_Menu = null;
        ShowMenu(true);
    }

    void ShowMenu(bool _show)
    {
        if (Root_LobbyMenu.activeSelf == _show)
            return;
        Root_LobbyMenu.SetActive(_show);
        Debug.Log(_show ? "Lobby menu: ButtonEvent_BattleAI, ButtonEvent_BattleOnline" : "Lobby menu hidden");
    }

    /// <summary>
    /// Applies the close event, then hands the live window of that name to the callback, loading
    /// and instantiating its prefab first when there is none.
    /// </summary>
    public void OpenLobbyWindow<T>(EnumClass.WindowPrefabName _name, EnumClass.CloseUIEvent _event, Action<T> _callback) where T : WindowBase
    {
        CloseLobbyWindow(_event);
        Action<WindowBase> hand = (win) =>
        {
            // Only windows marked SetCurrentWin are tracked. Reopening one moves its name to the
            // end, so the list never holds duplicates.
            if (win.SetCurrentWin)
            {
                List_Open.Remove(_name);
                List_Open.Add(_name);
            }
            if (_callback != null)
                _callback(win as T);
        };

        WindowBase live;
        // Unity's null check also catches a destroyed window, which is then loaded again.
        if (Dic_Window.TryGetValue(_name, out live) && live != null)
        {
            hand(live);
            return;
        }
        // A second request while the prefab loads waits for the same instance.
        if (Dic_Loading.ContainsKey(_name))
        {
            // The callbacks chain, and all of them run in request order on the one instance.
            Dic_Loading[_name] += hand;
            return;
        }
        Dic_Loading[_name] = hand;
        WarGame.AssetLoader.Instance.LoadAssetAsync("lobbyui", _name.ToString(), (prefab) =>
        {
            // The pending entry is removed before the null check, so a failed load drops every
            // queued callback and the next request tries again.
            Action<WindowBase> done = Dic_Loading[_name];
            Dic_Loading.Remove(_name);
            if (prefab == null)
            {
                Debug.LogError("No window prefab: " + _name);
                return;
            }
            GameObject obj = Instantiate(prefab as GameObject, transform);
            obj.name = _name.ToString();
            WindowBase win = obj.GetComponent<WindowBase>();
            // The window is registered before the callbacks run, so a request made inside one of
            // them finds the live window.
            Dic_Window[_name] = win;
            done(win);
        });
    }

    public void CloseLobbyWindow(EnumClass.CloseUIEvent _event)
    {
        switch (_event)
        {
            case EnumClass.CloseUIEvent.ClossAll:
                // Loops over a copy of the values so Dic_Window may change while windows close;
                // closed windows are skipped.
                foreach (WindowBase win in new List<WindowBase>(Dic_Window.Values))
                {
                    if (win != null && win.IsOpen)
                        win.CloseWindow();
                }
                List_Open.Clear();
                CurrentOpenWindow = null;
                break;
            case EnumClass.CloseUIEvent.CloseCurrent:
                // This branch itself leaves List_Open and CurrentOpenWindow as they are.
                if (CurrentOpenWindow != null)
                    CurrentOpenWindow.CloseWindow();
                break;
        }
    }

    public void RemoveLobbyWindow(EnumClass.WindowPrefabName _name)
    {
        // The newest remaining name becomes current. With A, B and C open, removing C makes B
        // current, removing B instead leaves C's window current, and an empty list gives null.
        List_Open.Remove(_name);
        WindowBase prev = null;
        if (List_Open.Count > 0)
            Dic_Window.TryGetValue(List_Open[List_Open.Count - 1], out prev);
        CurrentOpenWindow = prev;
    }

    public void OpenMessageInfo(EnumClass.TipsKey _key)
    {
        // CloseUIEvent.None lays the message over whatever windows are already open.
        OpenLobbyWindow<MessageInfoWin>(EnumClass.WindowPrefabName.Window_MessageInfo, EnumClass.CloseUIEvent.None, (win) =>
        {
            win.OpenWindow(_key);
        });
    }

    public void ShowAd_InterstitalAd()
    {
        if (InterstitialAdCompoement.InterstitialAd != null)
            InterstitialAdCompoement.InterstitialAd.ShowInterstitial();
    }

    public void ButtonEvent_BattleAI()
    {
        Debug.Log("Battle against the AI");
        // Both lobby buttons open the same formation window; the flag is true for the AI battle
        // and false for online play.
        OpenLobbyWindow<FormationWin>(EnumClass.WindowPrefabName.Window_Formation, EnumClass.CloseUIEvent.None, (win) => win.OpenWindow(true));
    }

    public void ButtonEvent_BattleOnline()
    {
        Debug.Log("Online battle");
        OpenLobbyWindow<FormationWin>(EnumClass.WindowPrefabName.Window_Formation, EnumClass.CloseUIEvent.None, (win) => win.OpenWindow(false));
    }
}
