/*
 * Runs a one-to-one quick match for a peer-to-peer battle and passes its packets to the battle
 * code. Func_RequestLobbyList creates the match. Its member callback records the remote player,
 * sends a ClientReady packet and schedules one resend five seconds later. It then calls
 * RegisterHandler so incoming ClientReady, BattleReady, RoundMotion and Surrender packets reach
 * Battle. Func_LeaveLobby quits the match, stops both coroutines and clears the match, the remote
 * player and the retry count.
 */
using UnityEngine;
using System.Collections;
using UniSDK;
using P2PBattle.Public;
using System;

public class GameMatchMaking : MonoBehaviour
{
    /// <summary>
    /// Replaced on each lobby request and set to null by Func_LeaveLobby. Func_SendP2PPacket checks
    /// it before sending.
    /// </summary>
    private AMatch m_Match;
    private APlayer m_PlayerSelf;
    /// <summary>
    /// Fetched from GameSDK on first read and cached after that.
    /// </summary>
    public APlayer PlayerSelf
    {
        get
        {
            if (m_PlayerSelf == null)
            {
                m_PlayerSelf = GameSDK.Utility().GetSelf();
            }
            return m_PlayerSelf;
        }
    }
    /// <summary>
    /// Set when another member enters and cleared when it leaves or on Func_LeaveLobby. Every
    /// packet handler drops packets whose sender differs from it.
    /// </summary>
    public AGamePlayer PlayerRemote { get; private set; }
    /// <summary>
    /// With 3, calls one to three create matches and the fourth call in a row returns to the lobby
    /// and resets the count to 0.
    /// </summary>
    public const int REQUEST_LOBBY_MAX_COUNT = 3;
    private int _curReqLobbyCount = 0;
    /// <summary>
    /// Each action is invoked only if something has subscribed to it.
    /// </summary>
    public Action<AGamePlayer> mAct_ClientReady;
    public Action mAct_CreatLobby;
    public Action mAct_MemberJoin;
    public Action mAct_MemberLeave;
    /// <summary>
    /// These coroutine handles are kept so the coroutines can be stopped when the peer answers or
    /// the match is left.
    /// </summary>
    Coroutine Co_SendClientReady;
    Coroutine Co_BattleReady;

    /// <summary>
    /// Set in Awake, so the most recently awakened component is the one other code reaches.
    /// </summary>
    public static GameMatchMaking Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        // Quitting here leaves the room and stops pending coroutines when the object goes away.
        Func_LeaveLobby();
    }

    /// <summary>
    /// Sends only to PlayerRemote. It returns false without sending when there is no match or no
    /// remote player.
    /// </summary>
    public bool Func_SendP2PPacket(byte[] _bytes)
    {
        if (m_Match == null || PlayerRemote == null)
        {
            Debug.Log("------------No connect remote player, try connect first");
            return false;
        }

        m_Match.Send(_bytes, (uint)_bytes.Length, PlayerRemote, true);
        return true;
    }

    /// <summary>
    /// Registers one handler per C2C protocol on m_Match, so m_Match must be set first.
    /// Func_RequestLobbyList calls it right after creating each match.
    /// </summary>
    public void RegisterHandler()
    {
        m_Match.RegisterHandler((int)P2PBattleDefine.C2C.Protocol.Protocol_ClientReady, (_receiveData, _dataLen, Sender) =>
        {
            if (PlayerRemote != Sender)
                return;
            Debug.Log("----------------recive ClientReady");

            // Receiving the peer's ClientReady cancels the pending five-second resend of ours.
            if (Co_SendClientReady != null)
            {
                StopCoroutine(Co_SendClientReady);
            }
            C2S_ClientReady _packet = PBuffer.DeSerialize<C2S_ClientReady>(_receiveData);

            // mAct_ClientReady fires only when Battle.C2C_ClientReady returns true for the
            // received battle data.
            if (Battle.C2C_ClientReady(_packet.BattleData))
            {
                if (mAct_ClientReady != null)
                    mAct_ClientReady(Sender);
            }
        });

        m_Match.RegisterHandler((int)P2PBattleDefine.C2C.Protocol.Protocol_BattleReady, (_receiveData, _dataLen, Sender) =>
        {
            if (PlayerRemote != Sender)
                return;

            Debug.Log("----------------recive BattleReady");

            if (Co_SendClientReady != null)
            {
                StopCoroutine(Co_SendClientReady);
            }

            // The packet goes to a coroutine because the Battle instance may not exist or be
            // initialised yet when it arrives.
            Co_BattleReady = StartCoroutine(WaitBattleReady(_receiveData));
        });

        m_Match.RegisterHandler((int)P2PBattleDefine.C2C.Protocol.Protocol_RoundMotion, (_receiveData, _dataLen, Sender) =>
        {
            if (PlayerRemote != Sender)
                return;

            Debug.Log("----------------recive RoundMotion");

            // A RoundMotion that arrives before a Battle instance exists is dropped, not queued.
            if (Battle.Instance == null)
                return;

            C2C_RoundMotion _packet = PBuffer.DeSerialize<C2C_RoundMotion>(_receiveData);
            Battle.Instance.C2C_RoundMotion(_packet.AttackPos, _packet.Item);
        });

        m_Match.RegisterHandler((int)P2PBattleDefine.C2C.Protocol.Protocol_Surrender, (_receiveData, _dataLen, Sender) =>
        {
            if (PlayerRemote != Sender)
                return;

            Debug.Log("----------------recive Surrender");

            if (Battle.Instance == null)
                return;

            C2C_Surrender _packet = PBuffer.DeSerialize<C2C_Surrender>(_receiveData);
            // Only a packet whose IsSurrender is true ends the game.
            if (Sender == PlayerRemote && _packet.IsSurrender == true)
            {
                Battle.Instance.GameOver(true, true);
            }
        });
    }

    /// <summary>
    /// Polls once per frame until Battle.Instance exists and reports InitBattle, then deserializes
    /// the data and forwards its ID. It keeps polling until then unless Func_LeaveLobby stops it.
    /// </summary>
    IEnumerator WaitBattleReady(byte[] data)
    {
        while (Battle.Instance == null || Battle.Instance.InitBattle == false)
        {
            yield return null;
        }

        C2S_BattleReady recive = PBuffer.DeSerialize<C2S_BattleReady>(data);
        Battle.C2S_BattleReady(recive.ID);
    }

    /// <summary>
    /// Each call counts as one attempt, quits any existing match and creates a new public quick
    /// match with the member callback below.
    /// </summary>
    public void Func_RequestLobbyList()
    {
        if (_curReqLobbyCount >= REQUEST_LOBBY_MAX_COUNT)
        {
            Debug.Log("--------request lobby time out");
            ClientApp.Instance.BackToLobby();
            _curReqLobbyCount = 0;
            return;
        }

        _curReqLobbyCount++;
        // A retry leaves the previous match, so its room and handlers stop.
        if (m_Match != null)
            m_Match.Quit();
        m_Match = null;
        m_Match = GameSDK.GameMatchMaking().CreateQuickMatch(new AMatch.FMemberUpdate((member, state) =>
        {
            // A null member with the Left state is treated as the local player leaving the room.
            // In the Formation_2 scene that sends the app back to the lobby.
            if (member == null)
            {
                if (state == AMatch.MemberState.EMemberStateLeft)
                {
                    Debug.Log("----------Self leave room");
                    if (ClientApp.Instance.CurScene == ClientApp.SceneName.Formation_2)
                        ClientApp.Instance.BackToLobby();
                }
            }
            else
            {
                Debug.Log("-----------member uptate:  " + member.GetDisplayTitle() + "===" + state + "===" + member.IsSelf());
                if (member.IsSelf())
                {
                    Debug.Log("----------member update : self");
                }
                else
                {
                    // An entering member becomes PlayerRemote and is sent our battle data at once.
                    // One resend follows five seconds later unless the peer's ClientReady or
                    // BattleReady stops it first.
                    if (state == AMatch.MemberState.EMemberStateEntered)
                    {
                        Debug.Log("-----------send client ready");

                        // Set before sending because Func_SendP2PPacket refuses to send without a
                        // remote player.
                        PlayerRemote = member;

                        C2S_ClientReady _packet = new C2S_ClientReady();
                        _packet.BattleData = Battle.PlayerGameData;
                        byte[] _bytes = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_ClientReady, _packet);
                        Func_SendP2PPacket(_bytes);
                        if (mAct_MemberJoin != null)
                            mAct_MemberJoin();

                        Co_SendClientReady = StartCoroutine(Re_SendClientReady());
                    }
                    else
                    {
                        // Any other state for a remote member clears PlayerRemote. During Battle_3
                        // this is reported to Battle as a lost connection; otherwise
                        // mAct_MemberLeave fires.
                        PlayerRemote = null;
                        if (ClientApp.Instance.CurScene == ClientApp.SceneName.Battle_3)
                        {
                            Debug.Log("------------remote lost connect");
                            Battle.P2P_LostConnect();
                        }
                        else
                        {
                            if (mAct_MemberLeave != null)
                                mAct_MemberLeave();
                        }
                    }
                }
            }
        }), new AMatch.FOnMatchCreate((success) =>
        {
            Debug.Log("------------enter result:  " + success);
        }), 1, 1, AGameMatchMaking.MatchType.EMatchTypePublic);

        // If CreateQuickMatch returns null, no handlers are registered and only a log line is
        // written.
        if (m_Match != null)
        {
            RegisterHandler();
        }
        else
        {
            Debug.Log("----------match is null");
        }
    }

    /// <summary>
    /// Sends ClientReady once more after five seconds, reading Battle.PlayerGameData at that
    /// moment. It does not repeat.
    /// </summary>
    IEnumerator Re_SendClientReady()
    {
        yield return new WaitForSeconds(5f);
        Debug.Log("----------re send client ready");

        C2S_ClientReady _data = new C2S_ClientReady();
        _data.BattleData = Battle.PlayerGameData;
        byte[] _bytes = PBuffer.Serialize((int)P2PBattleDefine.C2C.Protocol.Protocol_ClientReady, _data);
        Func_SendP2PPacket(_bytes);
    }

    /// <summary>
    /// Can be called with no match. Resetting the count gives the next request all three attempts
    /// again.
    /// </summary>
    public void Func_LeaveLobby()
    {
        Debug.Log("-------------leave match");
        if (m_Match != null)
        {
            m_Match.Quit();
        }

        if (Co_SendClientReady != null)
        {
            StopCoroutine(Co_SendClientReady);
        }

        if (Co_BattleReady != null)
        {
            StopCoroutine(Co_BattleReady);
        }

        _curReqLobbyCount = 0;
        m_Match = null;
        PlayerRemote = null;
    }
}
