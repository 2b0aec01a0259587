/*
 * Holds the player's persistent stats, achievements and leaderboard totals as a singleton that
 * Awake sets. Awake seeds every stat to 0, registers each achievement key, and loads the local
 * save from PlayerPrefs. GameSaveDownload then merges the cloud save, mirrors it into the stats
 * and writes it back locally. GameSaveUpload pushes changed stats, but only after that download
 * has finished. Achievements and leaderboard scores go through GameSDK, and leaderboard scores are
 * posted as running totals kept in m_GameSave.
 */
using UnityEngine;
using System.Collections.Generic;
using UniSDK;

public class GameStats : MonoBehaviour
{
    public static GameStats Instance { get; private set; }

    public enum E_Stats
    {
        IN_Money,
        IN_PVPNum,
        IN_RmoveAds,
    }

    /// <summary>
    /// Awake seeds a value for each E_Stats member, so the getters below never miss a key.
    /// </summary>
    private Dictionary<E_Stats, int> Dic_Stats = new Dictionary<E_Stats, int>();
    public int Money { get { return Dic_Stats[E_Stats.IN_Money]; } }
    public int PVPNum { get { return Dic_Stats[E_Stats.IN_PVPNum]; } }
    /// <summary>
    /// True only when the stored value is exactly 1.
    /// </summary>
    public bool RemoveADS { get { return Dic_Stats[E_Stats.IN_RmoveAds] == 1; } }

    private Dictionary<string, Achievement_t> Dic_Achievement = new Dictionary<string, Achievement_t>();
    /// <summary>
    /// m_finish turns true only through the unlock callback in AchievementUpdate.
    /// </summary>
    private class Achievement_t
    {
        public string m_id;
        public bool m_finish;
        public Achievement_t(string _id)
        {
            m_id = _id;
            m_finish = false;
        }
    }

    private GameSave m_GameSave = new GameSave();

    /// <summary>
    /// Set only inside the GameSaveDownload callback, and it gates GameSaveUpload.
    /// </summary>
    bool _GameSaveDownload = false;
    public bool GameSaveDownloadSuccess { get { return _GameSaveDownload; } }

    void Awake()
    {
        Instance = this;

        System.Array values = System.Enum.GetValues(typeof(E_Stats));
        for (int i = 0; i < values.LongLength; i++)
            Dic_Stats.Add((E_Stats)values.GetValue(i), 0);

        InitAchievement("ACHIEVEMENT_ID_01");
        InitAchievement("ACHIEVEMENT_ID_02");
        InitAchievement("ACHIEVEMENT_ID_03");
        InitAchievement("ACHIEVEMENT_ID_04");
        InitAchievement("ACHIEVEMENT_ID_05");
        InitAchievement("ACHIEVEMENT_ID_06");
        InitAchievement("ACHIEVEMENT_ID_07");
        InitAchievement("ACHIEVEMENT_ID_08");
        InitAchievement("ACHIEVEMENT_ID_09");
        InitAchievement("ACHIEVEMENT_ID_10");
        InitAchievement("ACHIEVEMENT_ID_11");
        InitAchievement("ACHIEVEMENT_ID_12");
        InitAchievement("ACHIEVEMENT_ID_13");
        InitAchievement("ACHIEVEMENT_ID_14");
        InitAchievement("ACHIEVEMENT_ID_15");
        InitAchievement("ACHIEVEMENT_ID_16");
        InitAchievement("ACHIEVEMENT_ID_17");
        InitAchievement("ACHIEVEMENT_ID_18");
        InitAchievement("ACHIEVEMENT_ID_19");
        InitAchievement("ACHIEVEMENT_ID_20");
        InitAchievement("ACHIEVEMENT_ID_21");
        InitAchievement("ACHIEVEMENT_ID_22");
        InitAchievement("ACHIEVEMENT_ID_23");
        InitAchievement("ACHIEVEMENT_ID_SELF_COMBO_3");
        InitAchievement("ACHIEVEMENT_ID_SELF_COMBO_5");
        InitAchievement("ACHIEVEMENT_ID_SELF_COMBO_10");
        InitAchievement("ACHIEVEMENT_ID_ENEMY_COMBO_3");
        InitAchievement("ACHIEVEMENT_ID_ENEMY_COMBO_5");
        InitAchievement("ACHIEVEMENT_ID_ENEMY_COMBO_10");
        InitAchievement("ACHIEVEMENT_ID_PLACEHOLDER");

        // When no local save exists, the stats keep their seeded value of 0.
        string SaveDataStr = PlayerPrefs.GetString(ClientApp.DATA_KEY_SAVE);
        if (string.IsNullOrEmpty(SaveDataStr))
        {
            m_GameSave = new GameSave();
        }
        else
        {
            Debug.Log("-----Prefs save data:  " + SaveDataStr);
            m_GameSave = JsonUtility.FromJson<GameSave>(SaveDataStr);
            Dic_Stats[E_Stats.IN_Money] = m_GameSave.MONEY;
            Dic_Stats[E_Stats.IN_PVPNum] = m_GameSave.PVP_NUM;
            Dic_Stats[E_Stats.IN_RmoveAds] = m_GameSave.REMOVE_ADS ? 1 : 0;
        }
    }

    void Start()
    {}

    void InitAchievement(string _key) { Dic_Achievement.Add(_key, new Achievement_t(_key)); }

    /// <summary>
    /// Writes under a lock on this instance. Money adds delta. PVPNum ignores delta, always adds 1
    /// and counts toward achievement 02. RmoveAds ignores delta and always becomes 1.
    /// </summary>
    public void SetStateValue(E_Stats _stats, int delta)
    {
        lock (this)
        {
            int tmp = 0;
            switch (_stats)
            {
                case E_Stats.IN_Money:
                    tmp = Dic_Stats[_stats] + delta;
                    // Only spending feeds achievement 01, as the amount spent, e.g. spending 30 coins sends 30.
                    if (delta < 0)
                        AchievementUpdate("ACHIEVEMENT_ID_01", -delta);
                    break;
                case E_Stats.IN_PVPNum:
                    tmp = Dic_Stats[_stats] + 1;
                    AchievementUpdate("ACHIEVEMENT_ID_02", 1);
                    break;
                case E_Stats.IN_RmoveAds:
                    {
                        tmp = 1;
                        Dic_Stats[_stats] = 1;
                    }
                    break;
            }
            Dic_Stats[_stats] = tmp;
        }
    }

    /// <summary>
    /// Each callback overwrites a cached total when its score arrives, and later uploads add on top
    /// of these totals.
    /// </summary>
    public void LeaderboardDownload()
    {
        GameSDK.Utility().LeaderboardMyScore("LEADERBOARD_ID_PVE", (long score) => { m_GameSave.LB_PVE = score; });
        GameSDK.Utility().LeaderboardMyScore("LEADERBOARD_ID_ERASER", (long score) => { m_GameSave.LB_ERASER = score; });
        GameSDK.Utility().LeaderboardMyScore("LEADERBOARD_ID_PVP", (long score) => { m_GameSave.LB_PVP = score; });
    }
    /// <summary>
    /// Adds num to the cached total and posts the new total, not num. With LB_PVE at 30, a win
    /// posts 40. Unknown board ids are ignored.
    /// </summary>
    public void LeaderboardUpload(string board, int num)
    {
        switch (board)
        {
            case "LEADERBOARD_ID_PVE":
                m_GameSave.LB_PVE += num;
                GameSDK.Utility().LeaderboardPostScore(m_GameSave.LB_PVE, board, (bool success) => { Debug.Log("----leaderboard pve upload:   " + success); });
                break;
            case "LEADERBOARD_ID_ERASER":
                m_GameSave.LB_ERASER += num;
                GameSDK.Utility().LeaderboardPostScore(m_GameSave.LB_ERASER, board, (bool success) => { Debug.Log("----leaderboard eraser upload:   " + success); });
                break;
            case "LEADERBOARD_ID_PVP":
                m_GameSave.LB_PVP += num;
                GameSDK.Utility().LeaderboardPostScore(m_GameSave.LB_PVP, board, (bool success) => { Debug.Log("----leaderboard pvp upload:   " + success); });
                break;
        }
    }

    /// <summary>
    /// Only money, PVP count and the ads flag are taken from the cloud. Leaderboard totals stay
    /// local. Empty cloud data keeps the local values. In every case the stats are refreshed from
    /// the save, ads are destroyed when removal is set, and the save is written to PlayerPrefs.
    /// </summary>
    public void GameSaveDownload()
    {
        GameSDK.Utility().GameSaveDownload((string data) =>
        {
            if (!string.IsNullOrEmpty(data))
            {
                GameSave _Data = JsonUtility.FromJson<GameSave>(data);
                m_GameSave.MONEY = _Data.MONEY;
                m_GameSave.PVP_NUM = _Data.PVP_NUM;
                m_GameSave.REMOVE_ADS = _Data.REMOVE_ADS;
            }
            Dic_Stats[E_Stats.IN_Money] = m_GameSave.MONEY;
            Dic_Stats[E_Stats.IN_PVPNum] = m_GameSave.PVP_NUM;
            Dic_Stats[E_Stats.IN_RmoveAds] = m_GameSave.REMOVE_ADS ? 1 : 0;
            if (m_GameSave.REMOVE_ADS)
            {
                BannerCompoent.Instance.DestroyBanner();
                InterstitialAdCompoement.InterstitialAd.DestroyInsertAds();
            }
            PlayerPrefs.SetString(ClientApp.DATA_KEY_SAVE, m_GameSave.SaveToString());
            _GameSaveDownload = true;
        });
    }
    public void GameSaveUpload()
    {
        // Skipped until the cloud save has been merged, so local values cannot replace cloud
        // values before that merge. It is also skipped when nothing has changed.
        if (!_GameSaveDownload)
            return;
        if (Money == m_GameSave.MONEY && PVPNum == m_GameSave.PVP_NUM && RemoveADS == m_GameSave.REMOVE_ADS)
            return;

        m_GameSave.MONEY = Money;
        m_GameSave.PVP_NUM = PVPNum;
        m_GameSave.REMOVE_ADS = RemoveADS;
        GameSDK.Utility().GameSaveUpload(m_GameSave.SaveToString());
        PlayerPrefs.SetString(ClientApp.DATA_KEY_SAVE, m_GameSave.SaveToString());
    }

    /// <summary>
    /// Each key is registered in Awake. Once an unlock reports finished, later calls are ignored.
    /// </summary>
    public void AchievementUpdate(string _key, int _num = 1)
    {
        if (Dic_Achievement[_key].m_finish)
            return;

        // IDs 01 to 03 advance by _num. All other keys unlock and ignore _num. The finished flag
        // is set only when the SDK callback arrives, so calls made before then still reach the
        // SDK. A key not registered in Awake makes the dictionary lookup throw.
        switch (_key)
        {
            case "ACHIEVEMENT_ID_01":
            case "ACHIEVEMENT_ID_02":
            case "ACHIEVEMENT_ID_03":
                GameSDK.Utility().AchivementIncrement(_key, _num);
                break;
            case "ACHIEVEMENT_ID_04":
            case "ACHIEVEMENT_ID_05":
            case "ACHIEVEMENT_ID_06":
            case "ACHIEVEMENT_ID_07":
            case "ACHIEVEMENT_ID_08":
            case "ACHIEVEMENT_ID_09":
            case "ACHIEVEMENT_ID_10":
            case "ACHIEVEMENT_ID_11":
            case "ACHIEVEMENT_ID_12":
            case "ACHIEVEMENT_ID_13":
            case "ACHIEVEMENT_ID_14":
            case "ACHIEVEMENT_ID_15":
            case "ACHIEVEMENT_ID_16":
            case "ACHIEVEMENT_ID_17":
            case "ACHIEVEMENT_ID_18":
            case "ACHIEVEMENT_ID_19":
            case "ACHIEVEMENT_ID_20":
            case "ACHIEVEMENT_ID_21":
            case "ACHIEVEMENT_ID_22":
            case "ACHIEVEMENT_ID_23":
            case "ACHIEVEMENT_ID_SELF_COMBO_3":
            case "ACHIEVEMENT_ID_SELF_COMBO_5":
            case "ACHIEVEMENT_ID_SELF_COMBO_10":
            case "ACHIEVEMENT_ID_ENEMY_COMBO_3":
            case "ACHIEVEMENT_ID_ENEMY_COMBO_5":
            case "ACHIEVEMENT_ID_ENEMY_COMBO_10":
            case "ACHIEVEMENT_ID_PLACEHOLDER":
                GameSDK.Utility().AchievementUnLock(_key, (bool isfinish) => { Dic_Achievement[_key].m_finish = isfinish; });
                break;
        }
    }
}
