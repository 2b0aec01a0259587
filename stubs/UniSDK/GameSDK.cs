// Stand-in for the UniSDK game-services SDK: the signed-in player is named by GAME_PLAYER_NAME;
// leaderboards, achievements and the cloud save are kept in services.json in the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace UniSDK
{
    public static class GameSDK
    {
        private static readonly AUtility m_Utility = new AUtility();
        private static readonly AGameMatchMaking m_MatchMaking = new AGameMatchMaking();

        public static void Init(Action<bool> callback)
        {
            Debug.Log("Services: signed in as " + m_Utility.GetSelf().GetDisplayTitle());
            Engine.RunOnMainThread(() => callback(true));
        }

        public static void ShutDown()
        {
            m_MatchMaking.Close();
        }

        public static AUtility Utility()
        {
            return m_Utility;
        }

        public static AGameMatchMaking GameMatchMaking()
        {
            return m_MatchMaking;
        }

        internal static string Env(string name, string def)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? def : value;
        }
    }

    public class APlayer
    {
        private readonly string m_Name;

        internal APlayer(string name)
        {
            m_Name = name;
        }

        public string GetDisplayTitle()
        {
            return m_Name;
        }
    }

    public class AGamePlayer : APlayer
    {
        private readonly bool m_IsSelf;

        internal AGamePlayer(string name, bool isSelf) : base(name)
        {
            m_IsSelf = isSelf;
        }

        public bool IsSelf()
        {
            return m_IsSelf;
        }
    }

    public class AUtility
    {
        private class Store
        {
            public Dictionary<string, long> Leaderboards { get; set; } = new Dictionary<string, long>();
            public Dictionary<string, long> Achievements { get; set; } = new Dictionary<string, long>();
            public List<string> Unlocked { get; set; } = new List<string>();
            public string GameSave { get; set; }
        }

        private AGamePlayer m_Self;
        private Store m_Store;

        private Store Data
        {
            get
            {
                if (m_Store == null)
                    m_Store = File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath)) : new Store();
                return m_Store;
            }
        }

        private static string StorePath
        {
            get { return Path.Combine(Application.persistentDataPath, "services.json"); }
        }

        private void Changed(string what)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
            Debug.Log("Services: " + what);
        }

        public APlayer GetSelf()
        {
            if (m_Self == null)
                m_Self = new AGamePlayer(GameSDK.Env("GAME_PLAYER_NAME", "PLAYER"), true);
            return m_Self;
        }

        public void LeaderboardMyScore(string board, Action<long> callback)
        {
            long score;
            Data.Leaderboards.TryGetValue(board, out score);
            callback(score);
        }

        // A leaderboard keeps the best score posted.
        public void LeaderboardPostScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!Data.Leaderboards.TryGetValue(board, out best) || score > best)
            {
                Data.Leaderboards[board] = score;
                Changed("leaderboard " + board + " = " + score);
            }
            callback(true);
        }

        public void GameSaveDownload(Action<string> callback)
        {
            callback(Data.GameSave);
        }

        public void GameSaveUpload(string data)
        {
            Data.GameSave = data;
            Changed("cloud save uploaded");
        }

        public void AchivementIncrement(string id, int num)
        {
            long total;
            Data.Achievements.TryGetValue(id, out total);
            Data.Achievements[id] = total += num;
            Changed("achievement " + id + " += " + num + " (total " + total + ")");
        }

        public void AchievementUnLock(string id, Action<bool> callback)
        {
            if (!Data.Unlocked.Contains(id))
            {
                Data.Unlocked.Add(id);
                Changed("achievement " + id + " unlocked");
            }
            callback(true);
        }
    }
}
