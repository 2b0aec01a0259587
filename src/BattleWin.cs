/*
 * Runs the in-battle HUD: the row of item cards, the power bar, the tug-of-war force bars, the
 * turn banner and a per-turn timeout in P2P games. OpenWindow subscribes to Battle's round-change
 * and game-over events, and CloseWindow clears them. Round changes drive the banner animation and
 * restart the P2P timer, and game over opens the result window. The bars and banner animate
 * through iTween ValueTo calls, which call back into methods named by string, so renaming those
 * methods breaks the animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using P2PBattle.Public;

public class BattleWin : WindowBase
{
	public Part_BattleItem Obj_BattleItem;
	public Transform Root_Item;
    public Transform Root_UsePos;
    public Image IM_State;
    public Image IM_EnemyIcon;
    public Slider Slider_Power;
    public Slider[] Slider_Force;
    public Text Label_Power;
    public Text Label_EnemyName;
    public Text Label_State;
    public Text Label_RoundTime;

    [Space(10)]
    public CanvasGroup m_TurnGroup;
    public Text Label_Turn;

    /// <summary>
    /// Holds the running P2P turn timer, so that a new round can stop the previous one first.
    /// </summary>
    Coroutine Co_WaitRoundMotion = null;

    public List<Part_BattleItem> List_Item = new List<Part_BattleItem>();

    bool _isRoundSelf = true;
    public bool IsRoundSelf { get { return _isRoundSelf; } }
    public int BattlePower { get; private set; }

    /// <summary>
    /// Starts at 0.5, an even split, and is compared each frame against CombatProcess to detect
    /// changes.
    /// </summary>
    float _lastForce = 0.5f;

    void Update()
    {
        // Polls every frame but starts a new tween only when the combat value changes, so a steady
        // value does not restart the animation.
        if (Battle.Instance != null && _lastForce != Battle.Instance.GameStatis.CombatProcess())
        {
            _lastForce = Battle.Instance.GameStatis.CombatProcess();
            ForceUpdate();
        }
    }

    public void OpenWindow()
    {
        OpenWin();
        _lastForce = 0.5f;
        BattlePower = 100;
        Label_State.text = "READY";
        Battle.Instance.m_RoundChangeEvent += RoundChange;
        Battle.Instance.GameOverCallBack += BattleOver;
        // When the current money is above BeforMoney, the difference is charged through
        // SetStateValue. With BeforMoney 70 and Money 100, the difference is -30, so Money drops
        // to 70 and achievement 01 receives 30.
        int moneyDiff = MapCreater.BeforMoney - GameStats.Instance.Money;
        if (moneyDiff < 0)
            GameStats.Instance.SetStateValue(GameStats.E_Stats.IN_Money, moneyDiff);
        if (Battle.m_GameType == Battle.BattleType.P2P)
            GameStats.Instance.AchievementUpdate("ACHIEVEMENT_ID_05", 1);

        Init();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        // Assigning null removes every handler on these delegates, not only the ones this window
        // added.
        Battle.Instance.m_RoundChangeEvent = null;
        Battle.Instance.GameOverCallBack = null;
    }

    /// <summary>
    /// Clones one card for each item whose type is above 0, then orders the cards by id and spaces
    /// them 215 units apart, so the first card sits at x 0.
    /// </summary>
    public void Init()
    {
        Slider_Power.value = 100;
        foreach (KeyValuePair<int, ItemData> item in GameData.DataManger.itemData)
        {
            if (item.Value.type > 0)
            {
                Part_BattleItem clone = Instantiate(Obj_BattleItem, Root_Item);
                clone.transform.localPosition = Vector3.zero;
                clone.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                clone.FatherWin = this;
                clone.Init(item.Value);
                List_Item.Add(clone);
            }
        }

        List_Item.Sort((Part_BattleItem x, Part_BattleItem y) => { return x.m_Data.id - y.m_Data.id; });
        for (int i = 0; i < List_Item.Count; ++i)
        {
            List_Item[i].transform.SetSiblingIndex(i);
            List_Item[i].transform.localPosition = new Vector3(215 * i, 0f, 0f);
            List_Item[i].CheckMaskState();
        }

        // With no enemy head icon, the sprite set in the prefab stays in place.
        if (LobbyControl.Instance.pData_Enemy.IconHead != null)
        {
            IM_EnemyIcon.sprite = LobbyControl.Instance.pData_Enemy.IconHead;
        }
        Label_EnemyName.text = LobbyControl.Instance.pData_Enemy.Name;
    }

    /// <summary>
    /// Asks for confirmation first. PVE only ends the game as a loss, while P2P first sends a
    /// surrender packet to the peer so both sides end.
    /// </summary>
    public void ButtonEvent_Surrender()
    {
        LobbyControl.Instance.OpenLobbyWindow<AlertWin>(EnumClass.WindowPrefabName.Window_Alert, EnumClass.CloseUIEvent.None, (win) =>
        {
            win.OpenWindow(EnumClass.TipsKey.Alert_Surrender, () =>
            {
                if (Battle.m_GameType == Battle.BattleType.PVE)
                    Battle.Instance.GameOver(false, false);
                else
                {
                    C2C_Surrender c2c = new C2C_Surrender();
                    c2c.IsSurrender = true;
                    byte[] _byte = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_Surrender, c2c);
                    GameMatchMaking.Instance.Func_SendP2PPacket(_byte);
                    Battle.Instance.GameOver(false, false);
                }
            });

        });
    }

    /// <summary>
    /// Stopping the old coroutine before starting a new one keeps at most one timer running. PVE
    /// games get no timer.
    /// </summary>
    void RoundChange(bool _self)
    {
        Label_State.text = _self ? "YOUR TURN" : "ENEMY TURN";
        _isRoundSelf = _self;

        Label_Turn.text = Label_State.text;
        StartCoroutine(PlayRoundChange());

        if (Co_WaitRoundMotion != null)
            StopCoroutine(Co_WaitRoundMotion);
        if (Battle.m_GameType == Battle.BattleType.P2P)
            Co_WaitRoundMotion = StartCoroutine(WaitRoundTime());
    }

    /// <summary>
    /// After 15 s of the local player's own turn, it submits an attack at (-1, -1) with second
    /// argument 0 and advances the turn. After 20 s of the enemy's turn, it treats the peer as
    /// disconnected.
    /// </summary>
    IEnumerator WaitRoundTime()
    {
        if (_isRoundSelf)
        {
            yield return new WaitForSeconds(15);
            Debug.Log("------Round Time Out:   self");
            List<GameVector2> _pos = new List<GameVector2>();
            _pos.Add(new GameVector2(-1, -1));
            Battle.Instance.AttackEnemy(_pos, 0);
            Battle.Instance.NextStep(true);
        }
        else
        {
            yield return new WaitForSeconds(20);
            Debug.Log("------Round Time Out:   enemy");
            Battle.P2P_LostConnect();
        }
    }

    public void Slider_ValueChange(float value)
    {
        Label_Power.text = value + "/100";
    }

    /// <summary>
    /// The banner fades in over 0.5 s while sliding to the centre, from x -500 on the player's own
    /// turn or from +500 on the enemy's turn. It holds until 1.3 s after the start, then fades out
    /// over 0.3 s while sliding on to the opposite side, and is hidden after that.
    /// </summary>
    IEnumerator PlayRoundChange()
    {
        m_TurnGroup.alpha = 0f;
        m_TurnGroup.gameObject.SetActive(true);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "easeType", iTween.EaseType.easeOutCirc, "time", 0.5f, "onupdate", "AnimeRound_Alpha"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 500 * (_isRoundSelf ? -1 : 1), "to", 0, "easeType", iTween.EaseType.easeOutCirc, "time", 0.5f, "onupdate", "AnimeRound_Text"));

        yield return new WaitForSeconds(1.3f);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "easeType", iTween.EaseType.easeOutCirc, "time", 0.3f, "onupdate", "AnimeRound_Alpha"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 500 * (_isRoundSelf ? 1 : -1), "easeType", iTween.EaseType.easeOutCirc, "time", 0.3f, "onupdate", "AnimeRound_Text"));

        yield return new WaitForSeconds(0.3f);
        m_TurnGroup.gameObject.SetActive(false);
    }

    void AnimeRound_Alpha(float value)
    {
        m_TurnGroup.alpha = value;
    }

    void AnimeRound_Text(float value)
    {
        Label_Turn.transform.localPosition = new Vector3(value, 0, 0);
    }

    void BattleOver(CombatStatis _report, bool _isSurrender)
    {
        Label_State.text = _report.Win ? "WIN" : "LOSE";

        LobbyControl.Instance.OpenLobbyWindow<BattleResultWin>(EnumClass.WindowPrefabName.Window_BattleResult, EnumClass.CloseUIEvent.ClossAll, (win) =>
        {
            win.OpenWindow(_report, _isSurrender);
        });
    }

    /// <summary>
    /// Power is clamped at 0, and the bar tweens from its current displayed value. Starting from
    /// 100, using 30 gives 70, and then using 80 gives 0.
    /// </summary>
    public void PowerUpdate(int usePower)
    {
        BattlePower -= usePower;
        if (BattlePower < 0) BattlePower = 0;
        iTween.ValueTo(gameObject, iTween.Hash("from", Slider_Power.value, "to", BattlePower, "easeType", iTween.EaseType.easeOutCirc, "time", 0.5f, "onupdate", "AnimeSlider_Power"));
    }

    void AnimeSlider_Power(float value)
    {
        Slider_Power.value = value;

    }

    /// <summary>
    /// Only the first slider is tweened. AnimeSlider_Force keeps the second slider at 1 minus the
    /// first, so the two always sum to 1.
    /// </summary>
    private void ForceUpdate()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", Slider_Force[0].value, "to", _lastForce, "easeType", iTween.EaseType.easeOutCirc, "time", 0.5f, "onupdate", "AnimeSlider_Force"));
    }

    private void AnimeSlider_Force(float value)
    {
        Slider_Force[0].value = value;
        Slider_Force[1].value = 1 - Slider_Force[0].value;
    }
}
