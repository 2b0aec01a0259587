/*
 * Runs one battle between the local player's map and the enemy's map, against either the AI or a
 * peer over P2P packets. WaitGameStart lays out both fleets and their items; an AI battle starts
 * at once, while in P2P both sides trade random ready numbers through PlayerLoaded until they
 * differ, and the higher number moves first. Each turn NextStep passes or keeps the turn, records
 * statistics, checks for a sunk fleet and gives the local player one motion, which Click, DrageUp
 * or SkillRelease spend. Local actions reach the peer through AttackEnemy, and the peer's actions
 * come back through C2C_RoundMotion.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static GameData;
using P2PBattle.Public;

/// <summary>
/// 只考虑ai战斗和pvp战斗
/// 
/// </summary>
public class Battle : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so Instance stays null until this component has started; P2P_LostConnect
    /// checks for that case.
    /// </summary>
    protected static Battle mBattle;
    public static Battle Instance { get { return mBattle; } }

    /// <summary>
    /// 可操作回合数量
    /// 每次操作后-1
    /// </summary>
    public int motions { get; protected set; }

    public BattleCamera GameCamera;
    /// <summary>
    /// Holds the local fleet, which the enemy fires on; e_GameMap holds the enemy fleet that the
    /// local player fires on.
    /// </summary>
    public GameMap m_GameMap;
    public GameMap e_GameMap;

    public enum BattleType
    {
        PVP,
        /// <summary>
        /// P2P shares PVP's value 0, so PVE follows as 1; CombatStatis uses these values as array
        /// indexes.
        /// </summary>
        P2P = PVP,
        PVE
    }

    /// <summary>
    /// True while the local player acts; it gates Click and DrageUp, and it decides whether
    /// NextStep asks the AI to move.
    /// </summary>
    protected bool SelfRound;
    public bool IsSelfRound { get { return SelfRound; } }

    public GridTurnAnime m_GridTurn;

    public delegate void RoundChangeEvent(bool _selfRound);

    public RoundChangeEvent m_RoundChangeEvent;

    #region Game state

    /// <summary>
    /// In its BattleStatis array, index 0 is the local player and index 1 is the enemy.
    /// </summary>
    public CombatStatis GameStatis = new CombatStatis();

    #endregion

    #region Game State

    /// <summary>
    /// Static, and OnDestroy does not reset it, so the mode carries over to later battles;
    /// P2P_LostConnect sets it to true so the AI takes over a dropped peer.
    /// </summary>
    public static bool AIBattle = true;
    public static BattleType m_GameType = BattleType.PVE;

    /// <summary>
    /// Ready numbers per side, with index 0 for the local side and 1 for the peer; -1 means that
    /// side has not reported yet.
    /// </summary>
    protected static int[] LoadStatus = new int[2] { -1, -1 };

    /// <summary>
    /// Records one side's ready number and acts only once both are known. Equal numbers can't
    /// decide who starts, so the local side sends a fresh number and compares it with the peer's
    /// next one. Otherwise the larger number starts: local 7342 against peer 120 calls
    /// S2C_GameStart with true, and the local player takes the first turn.
    /// </summary>
    public static void PlayerLoaded(int random, bool self)
    {
        if (self) { LoadStatus[0] = random; }
        else { LoadStatus[1] = random; }

        if (LoadStatus[0] >= 0 && LoadStatus[1] >= 0)
        {
            if (LoadStatus[0] == LoadStatus[1])
            {
                var pkt = new C2S_BattleReady();
                pkt.ID = TUtility.GetRandom().Next(10000);
                var data = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_BattleReady, pkt);
                GameMatchMaking.Instance.Func_SendP2PPacket(data);
                // Only the local number is replaced; the peer's old value stays until its fresh
                // number arrives through C2S_BattleReady.
                LoadStatus[0] = pkt.ID;
            }
            else
            {
                // When both peers run this code, each sees the two numbers the other way round, so
                // only one side gets true.
                Battle.Instance.S2C_GameStart("GameStart", LoadStatus[0] > LoadStatus[1]);
            }
        }
    }

    #endregion

    void Start()
    {
        // Start, not Awake, sets the singleton, so other scripts can't reach Instance from their
        // Awake.
        motions = 0;
        mBattle = this;
        m_GridTurn.CreatGrid();
    }


    public static InGameData PlayerGameData;
    public static InGameData EnemyGameData;
    void Update()
    {
        _rountPassTime += Time.deltaTime;
    }

    #region 开始战斗之前 调用

    /// <summary>
    /// Counts hits in a row by the side now acting; it resets when the turn passes and drives the
    /// combo achievements.
    /// </summary>
    int ContinuousAttackTimes = 0;

    private float _rountPassTime = 0;
    public float RoundPassTime { get { return _rountPassTime; } }

    [HideInInspector]
    public bool InitBattle = false;

    // 等待游戏开始数据 、 游戏等级
    public void WaitGameStart()
    {
        // 单机PVE测试数据
        if (PlayerGameData == null)
        {
            // With no incoming data, both sides share one object loaded from Resources, so the
            // enemy fleet mirrors the player's.
            var game = JsonUtility.FromJson<InGameData>(Resources.Load("Database/mapdata").ToString());
            PlayerGameData = game;
            EnemyGameData = game;
        }

        m_GameMap.GameInital(PlayerGameData.Ships, true);
        m_GameMap.MapItemInital(PlayerGameData.Items, e_GameMap);


        // Sums the negated gold cost of every placed item, so items costing 100 and 50 give -150
        // for the money stat.
        int minus = 0;
        for (int i = 0; i < PlayerGameData.Items.Count; i++)
        {
            ItemData itemdata = DataManger.GetItemData(PlayerGameData.Items[i].ItemID);
            minus -= itemdata.golden; //物品花费
        }
        GameStats.Instance.SetStateValue(GameStats.E_Stats.IN_Money, minus);

        e_GameMap.GameInital(EnemyGameData.Ships, false);
        e_GameMap.MapItemInital(EnemyGameData.Items, m_GameMap);


        // AI battles skip the handshake, and GameStart's default argument makes the local player
        // act first.
        if (AIBattle)
        {
            GameStart();
        }
        else
        {
            var pkt = new C2S_BattleReady();
            pkt.ID = TUtility.GetRandom().Next(10000);
            var data = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_BattleReady, pkt);
            // On a failed send, P2P_LostConnect runs; BattleGuid is still empty at this point, so
            // that call returns to the lobby.
            if (GameMatchMaking.Instance.Func_SendP2PPacket(data))
            {
                PlayerLoaded(pkt.ID, true);
            }
            else
            {
                P2P_LostConnect();
            }
            InitBattle = true;
        }
    }

    /// <summary>
    /// 玩家准备完成
    /// </summary>
    public static bool C2C_ClientReady(InGameData ingameData)
    {
        // Stores the peer's fleet for WaitGameStart to lay out on e_GameMap, and returns false
        // when the data is null.
        EnemyGameData = ingameData;
        return EnemyGameData != null;
    }

    /// <summary>
    /// 玩家加载完成
    /// </summary>
    public static void C2S_BattleReady(int Readyplayer)
    {
        PlayerLoaded(Readyplayer, false);
    }
    #endregion


    /// <summary>
    /// 游戏开始调用
    /// </summary>
    /// <param name="GUID">GameID</param>
    /// <param name="Self">是否先开始</param>
    public void S2C_GameStart(string GUID, bool Self)
    {
        // A non-empty GUID makes IsGameStart true in P2P, and it lets P2P_LostConnect hand control
        // to the AI instead of leaving the battle.
        BattleGuid = GUID;
        GameStart(Self);
    }

    protected string BattleGuid;
    /// <summary>
    /// 游戏开始调用
    /// </summary>
    private void GameStart(bool isself = true)
    {
        m_GameOver = false;
        GameStatis.StartTime = Time.realtimeSinceStartup;

        // Stored inverted because NextStep(true) below flips it back, so isself true ends with
        // SelfRound true.
        SelfRound = !isself;

        LobbyControl.Instance.OpenLobbyUI(true);
        LobbyControl.Instance.OpenLobbyWindow<BattleWin>(
            EnumClass.WindowPrefabName.Window_Battle,
            EnumClass.CloseUIEvent.ClossAll,
            (win) =>
            {
                win.OpenWindow();
            });
        NextStep(true);
    }

    #region 游戏调度

    /// <summary>
    /// Once set, NextStep and GameOver do nothing; only GameStart clears it.
    /// </summary>
    public bool m_GameOver { get; protected set; }
    public System.Action<CombatStatis, bool> GameOverCallBack;

    /// <summary>
    /// 游戏结束
    /// </summary>
    /// <param name="SelfWin"></param>
    public void GameOver(bool SelfWin, bool isSurrender = false)
    {
        // This guard makes the statistics, sound and callback run only once per battle.
        if (m_GameOver) return;
        m_GameOver = true;
        GameStatis.GameOver(SelfWin);
        if (SelfWin) BattleAudioEffects.Instance.VectorySound();
        if (GameOverCallBack != null) GameOverCallBack(GameStatis, isSurrender);
        Debug.Log("游戏结束 你" + (SelfWin ? "胜利" : "失败") + "了!");
    }

    /// <summary>
    /// 打下个回合
    /// </summary>
    /// <param name="Change">绝不换人继续打</param>
    public void NextStep(bool Change)
    {
        // Change true passes the turn to the other side; false means the last shot hit and the
        // same side shoots again.
        if (m_GameOver) return;
        Debug.Log("Change :" + Change + "===NextStep ::" + SelfRound);

        _rountPassTime = 0;

        //计数
        int t = (SelfRound ? 0 : 1);
        // Every step counts as a click for the side that just acted. A kept turn also counts as a
        // hit, which gives the hit ratio in CombatStatis. Rounds grows only when the local side
        // hands over the turn.
        GameStatis.BattleStatis[t].ClickCount++;
        if (Change)
        {
            if(SelfRound)
                GameStatis.Rounds++;
        }
        else
        {
            GameStatis.BattleStatis[t].HitCount++;
        }

        if (Change)
        {
            ContinuousAttackTimes = 0;
            SelfRound = !SelfRound;
        }
        else
        {
            #region 成就更新
            // Each further hit in a streak calls the update again, so a streak of 5 reports the
            // 3-hit achievement three times (at 3, 4 and 5) and the 5-hit one once.
            ContinuousAttackTimes++;
            if (SelfRound)
            {
                if (ContinuousAttackTimes >= 3)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_SELF_COMBO_3");
                }
                if (ContinuousAttackTimes >= 5)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_SELF_COMBO_5");
                }
                if (ContinuousAttackTimes >= 10)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_SELF_COMBO_10");
                }
            }
            else
            {
                if (ContinuousAttackTimes >= 3)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_ENEMY_COMBO_3");
                }
                if (ContinuousAttackTimes >= 5)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_ENEMY_COMBO_5");
                }
                if (ContinuousAttackTimes >= 10)
                {
                    GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_ENEMY_COMBO_10");
                }
            }
            #endregion

            // After a hit, the map that was fired on is checked: the enemy's on the local turn,
            // the local one otherwise. If that fleet is all sunk, the acting side wins.
            GameMap map = SelfRound ? e_GameMap : m_GameMap;
            bool over = map.CheackShipAllCrush();
            if (over)
            {
                GameOver(SelfRound);
                return;
            }
        }

        MapDrage.Motioned = SelfRound;
        //AI
        if (!SelfRound && AIBattle)
        {
            // The AI move is requested on every enemy step, including after the AI's own hits.
            AI.Instence.DoNextStep();
        }

        if (SelfRound)
        {
            motions = 1; // 一次只允许攻击一次
        }
        // The view switch and m_RoundChangeEvent wait one second. Invoke finds changeview by its
        // name, so renaming that method breaks it.
        Invoke("changeview", 1f);
    }

    void changeview()
    {
        if (m_RoundChangeEvent != null) m_RoundChangeEvent(SelfRound);
    }

    /// <summary>
    /// 玩家进行途中操作
    /// </summary>
    /// <param name="map"></param>
    /// <param name="Vector"></param>
    public void Click(GameMap map, GameVector2 Vector)
    {
        map.HideMaskArea();

        // Acts only on the local turn with a motion left; DamageBlock spends the motion only when
        // the map accepts the cell.
        if (!SelfRound || motions <= 0) return;
        Debug.LogWarning("Click Motion:" + motions);
        DamageBlock(map, Vector);

        //pvp 发送攻击位置 pvp对方发送消息 NextStep
        if (!AIBattle)
        {
            Debug.Log("Send Player motion:" + Vector);
            var plist = new List<GameVector2>();
            plist.Add(Vector);
            AttackEnemy(plist);
        }
    }

    /// <summary>
    /// 开始预估命令技能伤害
    /// </summary>
    /// <param name="map"></param>
    /// <param name="Vector"></param>
    public void PointerDown(GameMap map, GameVector2 Vector)
    {
        // Pressing and dragging only move the aiming mask; the attack happens in DrageUp.
        map.SetMask(Vector);
    }

    /// <summary>
    /// 技能拖动效果范围
    /// </summary>
    /// <param name="map"></param>
    /// <param name="Vector"></param>
    public void Drage(GameMap map, GameVector2 Vector)
    {
        map.SetMask(Vector);
    }

    /// <summary>
    /// 技能释放
    /// </summary>
    /// <param name="map"></param>
    /// <param name="Vector"></param>
    public void DrageUp(GameMap map, GameVector2 Vector)
    {
        map.HideMaskArea();

        // Same gate and peer message as Click, so ending a drag fires a normal shot at the release
        // cell.
        if (!SelfRound || motions <= 0) return;
        DamageBlock(map, Vector);

        //pvp 发送攻击位置
        if (!AIBattle)
        {
            Debug.Log("Send Player motion:" + Vector);
            var plist = new List<GameVector2>();
            plist.Add(Vector);
            AttackEnemy(plist);
        }
    }

    /// <summary>
    /// 技能释放
    /// </summary>
    /// <param name="map"></param>
    /// <param name="item"></param>
    /// <param name="v2"></param>
    /// <param name="attPos"></param>
    /// <returns></returns>
    public bool SkillRelease(GameMap map, ItemData item, GameVector2 v2, List<GameVector2> attPos)
    {
        // An item spanning 10 or more rows is anchored at X 9, and one spanning 10 or more columns
        // at Y 9; otherwise v2 is used as given.
        if (item.row >= 10)
        {
            v2.X = 9;
        }

        if (item.column >= 10)
        {
            v2.Y = 9;
        }

        Vector3 GamePos = map.Grid2World(v2);
        // Places the item prefab at the cell centre with the map origin's rotation, then turns it
        // to face against the origin's forward.
        var IteamObject = Instantiate(GameData.DataManger.GetItemObj(item.id), GamePos, map.m_Desc.m_Origin.rotation);
        IteamObject.transform.forward = map.m_Desc.m_Origin.forward * -1;

        var itemBase = IteamObject.GetComponent<IIteamBase>();
        // A non-empty attPos means the positions came from the peer through C2C_RoundMotion, so
        // nothing is sent back. An empty list in P2P marks a local release, whose hit cells
        // CheckAttackPos collects for AttackEnemy.
        bool success = itemBase.ReleaseItem(item, v2, map, attPos);

        Debug.Log(item.id + " : AI release::" + success);

        // Statistics go to index 1 (the enemy) when the item lands on the local map, and to index
        // 0 otherwise.
        int attnum = map == m_GameMap ? 1 : 0;
        if (success && attPos.Count == 0 && !AIBattle)
        {
            var plist = new List<GameVector2>();
            plist.Add(v2);
            itemBase.CheckAttackPos(ref plist);
            AttackEnemy(plist, item.id);
        }

        if (success)
        {
            GameStatis.BattleStatis[attnum].UseItem(item);
            // Spends a motion whichever side released the item; NextStep resets motions to 1 only
            // on local rounds.
            motions--;
        }

        return success;
    }

    /// <summary>
    /// 普通攻击
    /// </summary>
    /// <param name="map"></param>
    /// <param name="Vector"></param>
    public void DamageBlock(GameMap map, GameVector2 Vector)
    {
        // Only the acting side can hit: the local player on e_GameMap and the enemy on m_GameMap.
        // Any other pairing does nothing.
        if (SelfRound && map == e_GameMap)
        {
            if (map.DamageBlock(Vector))
            {
                // The firing effect comes from a surviving local ship; with none left, the hit and
                // the spent motion still count, but no shot is shown.
                WarShip AttackShip = m_GameMap.GetAliveShip();
                if (AttackShip != null)
                {
                    ////播放攻击动画
                    Vector3 _pos = map.Grid2World(Vector);
                    ////子弹弹道
                    GameObject bullet = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    // An invisible 10 by 4 by 10 cube on the Block layer carries a BulletCollider,
                    // which reports positions back to map.BulletColider.
                    bullet.transform.position = _pos;
                    bullet.layer = LayerMask.NameToLayer("Block");
                    bullet.transform.localScale = new Vector3(10, 4, 10);
                    bullet.GetComponent<MeshRenderer>().enabled = false;
                    bullet.AddComponent<BulletCollider>().Init(Vector, (pos) =>
                    {
                        map.BulletColider(pos);
                    });

                    AttackShip.mShipObj.ShipOpenFire(_pos);
                }

                Debug.LogWarning("To attack:" + motions);
                motions--;
            }
        }
        else if (!SelfRound && map == m_GameMap)
        {
            if (map.DamageBlock(Vector))
            {
                ////播放攻击动画
                Vector3 _pos = map.Grid2World(Vector);
                ////子弹弹道
                GameObject bullet = GameObject.CreatePrimitive(PrimitiveType.Cube);
                bullet.transform.position = _pos;
                bullet.transform.localScale = new Vector3(10, 4, 10);
                bullet.GetComponent<MeshRenderer>().enabled = false;
                bullet.layer = LayerMask.NameToLayer("Block");
                bullet.AddComponent<BulletCollider>().Init(Vector, (pos) =>
                {
                    map.BulletColider(pos);
                });

                // Enemy shots have no firing ship, so they start at a random offset of -30 to 49
                // on X and Z around the enemy map origin.
                OpenFire(_pos, e_GameMap.m_Desc.m_Origin.position + new Vector3(UnityEngine.Random.Range(-30, 50), 0, UnityEngine.Random.Range(-30, 50))); // 测试方位
            }
        }
    }

    /// <summary>
    /// 开炮动画
    /// </summary>
    /// <param name="Attpos">被攻击对象坐标</param>
    /// <param name="shotpos">开炮坐标</param>
    public void OpenFire(Vector3 Attpos, Vector3 shotpos)
    {
        UnityEngine.Object ammo = Resources.Load("Ammo/GunShell");
        //挪动速度随机(1~2.5)
        float _dis = Vector3.Distance(shotpos, Attpos);
        // Horizontal speed is distance / SPEED and vertical speed is 4.9 × SPEED. With gravity 9.8
        // and no drag, the flight lasts about SPEED seconds and covers the distance. For example,
        // 100 units at SPEED 2 gives 50 across and 9.8 up for about 2 seconds. Destroying the
        // shell at 3 seconds outlasts the longest flight of 2.5 seconds.
        float SPEED = UnityEngine.Random.Range(1f, 2.5f);
        float Dis_speed = _dis / SPEED;
        //挪动加速度小于等于重力加速度(9.8)
        float AACC = 4.9f * SPEED;

        var shotA = (GameObject)Instantiate(ammo, shotpos, Quaternion.identity);
        shotA.layer = LayerMask.NameToLayer("Bullet");
        Rigidbody r = shotA.GetComponent<Rigidbody>();
        Vector3 _sVelocity = (Attpos - shotpos).normalized * Dis_speed + new Vector3(0, AACC, 0);
        // VelocityChange applies this velocity at once, whatever the shell's mass.
        r.AddForce(_sVelocity, ForceMode.VelocityChange);
        Destroy(shotA, 3);

        AudioClip elapseSound = Resources.Load("Sound/KOpenFire") as AudioClip;
        GetComponent<AudioSource>().PlayOneShot(elapseSound);
    }

    void OnDestroy()
    {
        // Clears the static battle data so the next battle loads it again, and resets both ready
        // numbers to -1 so the handshake starts over.
        PlayerGameData = null;
        EnemyGameData = null;
        LoadStatus[0] = LoadStatus[1] = -1;
    }

    #endregion

    #region P2P

    /// <summary>
    /// 游戏是否开始 包括单机和联网
    /// </summary>
    public bool IsGameStart
    {
        get
        {
            // AI battles count as started at once; P2P battles only after S2C_GameStart has stored
            // a GUID.
            if (AIBattle) return true;
            return !string.IsNullOrEmpty(BattleGuid);
        }

    }

    /// <summary>
    /// 某玩家回合行为结束
    /// </summary>
    /// <param name="pos"></param>
    public void C2C_RoundMotion(List<vector2> pos, int itemId = 0)
    {
        // Only P2P uses peer motions. pos[0] carries the main cell, and a cell with both
        // coordinates negative is the peer's end-of-turn signal, which passes the turn.
        if (AIBattle) return;
        if (pos == null || pos.Count == 0 || pos[0] == null) return;

        GameVector2 v2 = new GameVector2(pos[0]._X, pos[0]._Y);

        if (v2.X < 0 && v2.Y < 0)
        {
            NextStep(true);
            return;
        }

        // itemId 0 is a normal shot on the local map; DamageBlock ignores it unless it is the
        // enemy's turn.
        if (itemId == 0)
        {
            DamageBlock(m_GameMap, v2);
        }
        else
        {
            // Item replays are dropped on the local turn. Otherwise every non-null position is
            // passed on, and because the list is non-empty, SkillRelease doesn't send them back.
            if (SelfRound) return;
            ItemData data = GameData.DataManger.GetItemData(itemId);
            if (data == null) return;
            List<GameVector2> _list = new List<GameVector2>();
            foreach (vector2 item in pos)
            {
                if (item == null) continue;
                GameVector2 vv = new GameVector2(item._X, item._Y);
                _list.Add(vv);
            }
            SkillRelease(m_GameMap, data, v2, _list);
        }
    }

    /// <summary>
    /// P2P 连接中断
    /// </summary>
    public static void P2P_LostConnect()
    {
        // Before a GUID exists, the player goes back to the lobby. During a battle the AI takes
        // over the peer's side, and NextStep(false) keeps the current side acting, counting the
        // step as a hit.
        if (Instance == null || string.IsNullOrEmpty(Instance.BattleGuid)) 
            ClientApp.Instance.BackToLobby();
        else
        {
            AIBattle = true;
            Instance.NextStep(false);
        }
    }

    /// <summary>
    /// Packs the cells and the item id (0 for a normal shot) into one round-motion packet; a failed
    /// send calls P2P_LostConnect.
    /// </summary>
    public void AttackEnemy(List<GameVector2> pos, int itemId = 0)
    {
        var motion = new C2C_RoundMotion();
        motion.Item = itemId;
        foreach (var item in pos)
        {
            vector2 v2 = new vector2();
            v2._X = item.X;
            v2._Y = item.Y;
            motion.AttackPos.Add(v2);
        }
        byte[] data = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_RoundMotion, motion);
        if (!GameMatchMaking.Instance.Func_SendP2PPacket(data))
        {
            P2P_LostConnect();
        }
        else
        {
            Debug.Log("-------send round motion");
        }
    }

    #endregion
}
