/*
 * Shows a matching notice, hooks two GameMatchMaking callbacks and asks for the lobby list, and
 * CloseWindow unhooks them. When a client is ready, the opponent's title becomes the enemy's
 * PlayerData, the battle type becomes P2P, the lobby UI closes and the Battle_3 scene loads, then
 * plays battle music. When a member leaves, the lobby list is requested again. Cancel leaves the
 * lobby and goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using UniSDK;

/// <summary>
/// Waits for an online opponent, then starts the P2P battle.
/// </summary>
public class MatchMakingWin : WindowBase
{
    public Text Label_Info;

    public void OpenWindow()
    {
        OpenWin();
        Label_Info.text = "MATCHING...";
        // Plain assignment replaces any hooks already there, so only this window receives these
        // two callbacks.
        GameMatchMaking.Instance.mAct_ClientReady = ClientReady;
        GameMatchMaking.Instance.mAct_MemberLeave = MemberLeave;
        GameMatchMaking.Instance.Func_RequestLobbyList();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        GameMatchMaking.Instance.mAct_ClientReady = null;
        GameMatchMaking.Instance.mAct_MemberLeave = null;
    }

    void ClientReady(AGamePlayer _sender)
    {
        Debug.Log("Matched with " + _sender.GetDisplayTitle());
        LobbyControl.Instance.pData_Enemy = new PlayerData() { Name = _sender.GetDisplayTitle() };
        Battle.m_GameType = Battle.BattleType.P2P;
        LobbyControl.Instance.CloseLobbyUI(false);
        LobbyControl.Instance.CloseLobbyWindow(EnumClass.CloseUIEvent.ClossAll);
        ClientApp.Instance.LoadSceneAsync(ClientApp.SceneName.Battle_3, () =>
        {
            AudioManagement.Instance.PlayBGM(AudioManagement.BGMAudio.Battle, 1f);
        });
    }

    void MemberLeave()
    {
        Debug.Log("Opponent left, matching again");
        GameMatchMaking.Instance.Func_RequestLobbyList();
    }

    public void ButtonEvent_Cancel()
    {
        GameMatchMaking.Instance.Func_LeaveLobby();
        ClientApp.Instance.BackToLobby();
    }
}
