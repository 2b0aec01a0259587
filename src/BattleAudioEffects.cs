/*
 * Plays battle sound cues through three audio sources. Awake registers the instance as Instance,
 * which Battle uses for the victory sound. Each method loads its clip from Resources by path on
 * every call and plays it once: voice cues on BGTalk at volume 0.6 (victory at full volume),
 * aircraft attacks on BGAttack at 0.4, and close-range defence fire on BGDefence at 0.6.
 */
using UnityEngine;

public class BattleAudioEffects : MonoBehaviour
{
    public AudioSource BGTalk, BGAttack, BGDefence;

    public static BattleAudioEffects Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    //hItSound
    public void HitedSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/Battle/target_hit") as AudioClip;
        BGTalk.PlayOneShot(elapseSound, 0.6f);
    }

    //敌人舰队击沉
    public void DestoryEnemySound()
    {
        AudioClip elapseSound = Resources.Load("Sound/Battle/enemyship_confirm_sunk") as AudioClip;
        BGTalk.PlayOneShot(elapseSound, 0.6f);
    }

    //胜利
    public void VectorySound()
    {
        // Battle.GameOver plays this when the local side wins.
        AudioClip elapseSound = Resources.Load("Sound/Battle/well_donw") as AudioClip;
        BGTalk.PlayOneShot(elapseSound, 1f);
    }

    //击落敌机
    public void ShotDownPlaneSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/Battle/enemy_plane_shotdown") as AudioClip;
        BGTalk.PlayOneShot(elapseSound, 0.6f);
    }

    //敌人雷达接触
    public void DetectSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/Battle/enemy_radar_spike") as AudioClip;
        BGTalk.PlayOneShot(elapseSound, 0.6f);
    }

    //普通攻击
    public void PlaneAttactSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/KPlaneOut") as AudioClip;
        // PlayOneShot lets several clips overlap on one source without cutting each other off.
        BGAttack.PlayOneShot(elapseSound, 0.4f);
    }

    //战机攻击
    public void FighterAttactSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/KPlaneGunLoop") as AudioClip;
        BGAttack.PlayOneShot(elapseSound, 0.4f);
    }

    public void TorpedoFighterAttactSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/KPlaneTorpedo") as AudioClip;
        BGAttack.PlayOneShot(elapseSound, 0.4f);
    }

    public void BoombFighterAttactSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/KPlaneDropBoomb") as AudioClip;
        BGAttack.PlayOneShot(elapseSound, 0.4f);
    }

    //普通防御攻击
    public void AirDefenceSound()
    {
        AudioClip elapseSound = Resources.Load("Sound/KCloseGunLoop") as AudioClip;
        BGDefence.PlayOneShot(elapseSound, 0.6f);
    }
}
