/*
 * Runs the ship-placement screen shown before a battle, in either single-player or matchmaking
 * mode. Opening it hides the lobby UI, shows the start button matching the mode, sets
 * Battle.AIBattle, and waits for the main camera animation before showing the window. The Start
 * and MatchMaking buttons ask MapCreater for the placed map and continue only when it reports
 * success. _startBattle tells CloseWindow whether to return to the lobby scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FormationWin : WindowBase
{
    public Button Btn_Start;
    public Button Btn_MatchMaking;
    public Text Label_Money;

    bool _startBattle = false;
    private bool _IsSingle;

    void Update()
    {
        // Refreshes the money label every frame, so changes made while placing ships show at once.
        Label_Money.text = string.Empty + MapCreater.BeforMoney;
    }

    public void OpenWindow(bool _isSingle)
    {
        _IsSingle = _isSingle;
        StartCoroutine(WaitCamera());
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        // If the window closes because a battle is starting, the lobby is not reloaded over the
        // scene change.
        if (!_startBattle)
            ClientApp.Instance.LoadSceneAsync(ClientApp.SceneName.Lobby_1, () => { LobbyControl.Instance.OpenLobbyUI(false); });
    }

    IEnumerator WaitCamera()
    {
        LobbyControl.Instance.CloseLobbyUI(false);
        Btn_Start.gameObject.SetActive(_IsSingle);
        Btn_MatchMaking.gameObject.SetActive(!_IsSingle);
        Battle.AIBattle = _IsSingle;

        // Waits 0.5 s first, then waits every frame until the main camera's Animation stops
        // playing.
        yield return new WaitForSeconds(0.5f);
        Animation controll = Camera.main.gameObject.GetComponent<Animation>();
        while (controll.isPlaying) yield return null;

        OpenWin();
    }

    public void Init()
    {
    }

    public void ButtonEvent_Rotate()
    {
        MapCreater.mCreater.RoateShip();
    }

    public void ButtonEvent_Auto()
    {
        MapCreater.mCreater.RandomCreatMap();
    }

    /// <summary>
    /// IsLoading is set before the asynchronous map check. A failed check clears it again, while a
    /// successful check leaves it set during the scene load.
    /// </summary>
    public void ButtonEvent_Start()
    {
        LobbyControl.Instance.IsLoading = true;
        MapCreater.mCreater.GetKeepPlayerMap((bool start) =>
        {
            if (start)
            {
                _startBattle = true;
                LobbyControl.Instance.CloseLobbyUI(false);
                LobbyControl.Instance.CloseLobbyWindow(EnumClass.CloseUIEvent.ClossAll);

                // PVE games face a fixed "ROBOT" opponent with no head icon, so BattleWin keeps
                // its default enemy sprite.
                LobbyControl.Instance.pData_Enemy = new PlayerData() { Name = "ROBOT", IconHead = null };
                ClientApp.Instance.LoadSceneAsync(ClientApp.SceneName.Battle_3, () =>
                {
                    // The game type is set only after the battle scene has loaded.
                    Battle.m_GameType = Battle.BattleType.PVE;
                    AudioManagement.Instance.PlayBGM(AudioManagement.BGMAudio.Battle, 1f);
                });

            }
            else
            {
                LobbyControl.Instance.OpenMessageInfo(EnumClass.TipsKey.Alert_PutShipFirst);
                LobbyControl.Instance.IsLoading = false;
            }
        });
    }

    /// <summary>
    /// Unlike Start, this path leaves IsLoading untouched.
    /// </summary>
    public void ButtonEvent_MatchMaking()
    {
        MapCreater.mCreater.GetKeepPlayerMap((bool start) =>
        {
            if (start)
            {
                _startBattle = true;
                LobbyControl.Instance.OpenLobbyWindow<MatchMakingWin>(EnumClass.WindowPrefabName.Window_MatchMaking, EnumClass.CloseUIEvent.ClossAll, (win) =>
                {
                    win.OpenWindow();
                });
            }
            else
            {
                LobbyControl.Instance.OpenMessageInfo(EnumClass.TipsKey.Alert_PutShipFirst);
            }
        });
    }
}
