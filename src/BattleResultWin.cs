/*
 * Fills the end-of-battle result window from a CombatStatis report, in which BattleStatis[0] holds
 * the local player's figures and BattleStatis[1] the enemy's. OpenWindow shows the window and
 * fills the labels, and leaves the matchmaking lobby when the battle was not PVE. The same fill
 * step reports achievements and leaderboard scores, so they are reported again each time the
 * window opens. Closing the window loads the lobby scene and, once it has loaded, restores the
 * lobby music and UI and may show an interstitial ad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using P2PBattle.Public;
using UnityEngine.SceneManagement;

public class BattleResultWin : WindowBase
{
    public Text Label_Result;
    public Text Label_Rounds;
    public Text Label_Time;
    public Text Label_Surrender;
    public Text[] Label_Name;
    public Text[] Label_Hit;
    public Text[] Label_Energy;
    public Text[] Label_Award;
    public GameObject Effect_Win;
    public Image IM_Win;
    public Sprite[] SP_Win;

    bool _IsPVE = false;
    bool _IsSurrender = false;
    bool _IsWin = false;

    public void OpenWindow(CombatStatis _report, bool _isSurrender)
    {
        OpenWin();

        Label_Surrender.gameObject.SetActive(_isSurrender);

        // Init reads only the report, so it does not depend on _IsWin being set first.
        Init(_report);
        _IsWin = _report.Win;
        Effect_Win.SetActive(_report.Win);

        _IsPVE = Battle.m_GameType == Battle.BattleType.PVE;
        if (!_IsPVE)
            GameMatchMaking.Instance.Func_LeaveLobby();
    }

    /// <summary>
    /// The lobby scene is loaded only after every lobby window is closed. The ad check inside the
    /// load callback reads the flags that OpenWindow stored, so the ad shows after any PVE battle
    /// and after any lost battle, and is skipped only for a won P2P battle.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();

        LobbyControl.Instance.CloseLobbyWindow(EnumClass.CloseUIEvent.ClossAll);
        ClientApp.Instance.LoadSceneAsync(ClientApp.SceneName.Lobby_1, () =>
        {
            AudioManagement.Instance.PlayBGM(AudioManagement.BGMAudio.Lobby);
            LobbyControl.Instance.OpenLobbyUI(false);
            if (_IsPVE || !_IsWin)
                LobbyControl.Instance.ShowAd_InterstitalAd();
        });
    }

    /// <summary>
    /// Fills the labels, swaps the result text for a language-specific victory image on a win, and
    /// reports achievements and leaderboards from the report.
    /// </summary>
    void Init(CombatStatis _report)
    {
        Label_Result.text = _report.Win ? TUtility.GetLocalizationText(LanguageKey.CN_shengli.ToString()) : TUtility.GetLocalizationText(LanguageKey.CN_shibai.ToString());
        Label_Result.color = _report.Win ? new Color(255f / 255f, 62f / 255f, 62f / 255f) : new Color(62f / 255f, 231f / 255f, 255f / 255f);
        Label_Rounds.text = TUtility.GetLocalizationText(LanguageKey.CN_huihe.ToString()) + " " + _report.Rounds;
        Label_Time.text = TUtility.GetLocalizationText(LanguageKey.CN_shijian.ToString()) + " " + _report.GameTime.ToString("#0.0") + "s";
        Label_Name[0].text = string.IsNullOrEmpty(LobbyControl.Instance.pData_Self.Name) ? "PLAYER" : LobbyControl.Instance.pData_Self.Name;
        Label_Name[1].text = LobbyControl.Instance.pData_Enemy.Name;

        // The hit ratio is truncated, not rounded. A ratio of 0.456 becomes 45.6 and then shows as
        // "45%".
        Label_Hit[0].text = string.Empty + (int)(_report.BattleStatis[0].hitproportion * 100f) + "%";
        Label_Hit[1].text = string.Empty + (int)(_report.BattleStatis[1].hitproportion * 100f) + "%";

        Label_Energy[0].text = string.Empty + _report.BattleStatis[0].EnergyCost;
        Label_Energy[1].text = string.Empty + _report.BattleStatis[1].EnergyCost;

        Label_Award[0].text = "＄" + _report.BattleStatis[0].BattleGolden;
        Label_Award[1].text = "＄" + _report.BattleStatis[1].BattleGolden;

        // The text result shows only on a loss. A win shows IM_Win instead.
        Label_Result.gameObject.SetActive(!_report.Win);
        IM_Win.gameObject.SetActive(_report.Win);
        if (_report.Win)
        {
            // Only Chinese and English pick a sprite. Any other language keeps whatever sprite
            // IM_Win already has.
            switch (LocalizationManager.Instance.CurLanguage)
            {
                case LocalizationManager.Language.Chinese: IM_Win.sprite = SP_Win[0]; break;
                case LocalizationManager.Language.English: IM_Win.sprite = SP_Win[1]; break;
            }
            IM_Win.SetNativeSize();

            if (Battle.m_GameType == Battle.BattleType.PVE)
            {
                // Only the first threshold that matches is reported. A 70 s PVE win reaches 08 but
                // not 09, and a win over 120 s reports none of the three.
                if (_report.GameTime <= 50f)
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_07", 1);
                else if (_report.GameTime <= 80)
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_08", 1);
                else if (_report.GameTime <= 120)
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_09", 1);
            }
        }
        if (Battle.m_GameType == Battle.BattleType.P2P)
        {
            // In a P2P battle, a loss within 50 s counts toward 16.
            if (!_report.Win && _report.GameTime <= 50f)
                GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_16", 1);
        }

        List<int> UseItemType = new List<int>();
        // Counts distinct item types the local player used. Using types 1, 1, 2, 3 and 4 gives
        // four distinct types, which reports 21.
        _report.BattleStatis[0].UsedItem.ForEach((int x) => { if (!UseItemType.Contains(x)) UseItemType.Add(x); });
        if (UseItemType.Count >= 4)
            GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_21", 1);


        // The destroyed-ship count is added to the ERASER board after every battle, whether won or
        // lost. A win adds 10 to either the PVE board or the PVP board.
        GameStats.Instance.LeaderboardUpload("LEADERBOARD_ID_ERASER", _report.BattleStatis[0].DestroyShip);
        if (_report.Win)
        {
            if (Battle.m_GameType == Battle.BattleType.PVE)
                GameStats.Instance.LeaderboardUpload("LEADERBOARD_ID_PVE", 10);
            else if (Battle.m_GameType == Battle.BattleType.P2P)
                GameStats.Instance.LeaderboardUpload("LEADERBOARD_ID_PVP", 10);
        }
    }
}
