/*
 * Keeps one audio manager that maps saved volume sliders onto mixer levels, plays button sounds as
 * short-lived child sources and swaps background music. Clips come from an AudioScriptableObject
 * keyed by the ButtonAudio and BGMAudio enums. Volumes are stored in PlayerPrefs under the
 * VolumType names, which are also used as the mixer's parameter names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioManagement : MonoBehaviour
{
	public static AudioManagement Instance { get; private set; }

	[SerializeField]
	private AudioMixer m_Mixer;
	public AnimationCurve VolumCurve;
	public AudioSource Obj_EffectAudio;
	public BGMAttenuation Obj_BGM;

	[SerializeField]
	private AudioScriptableObject AudioAssets;

	public enum BGMAudio
	{
		Lobby = 0,
		Battle = 1,

	}

	public enum ButtonAudio
	{
		None = 0,
		ButtonClick01 = 1001,
		ButtonEnter01 = 2001,
		ButtonExit01 = 3001,
		Warming01 = 4001,
	}

	private void Awake()
	{
		// A second copy destroys itself, so the first instance stays as Instance.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}

	private void Start()
	{
		// A volume never saved before starts at 1, the top of the range.
		SetVolum(VolumType.MainVolum, PlayerPrefs.HasKey(VolumType.MainVolum.ToString()) ? PlayerPrefs.GetFloat(VolumType.MainVolum.ToString()) : 1);
		SetVolum(VolumType.BGMVolum, PlayerPrefs.HasKey(VolumType.BGMVolum.ToString()) ? PlayerPrefs.GetFloat(VolumType.BGMVolum.ToString()) : 1);
		SetVolum(VolumType.EffectVolum, PlayerPrefs.HasKey(VolumType.EffectVolum.ToString()) ? PlayerPrefs.GetFloat(VolumType.EffectVolum.ToString()) : 1);
	}

	public enum VolumType
	{
		MainVolum = 0,
		BGMVolum = 1,
		EffectVolum = 2,
	}

	public void SetVolum(VolumType _type, float value)
	{
		// The curve reshapes the slider value before the linear map to -80..0 dB; if the curve
		// returns 0.5, the mixer gets -40. The raw slider value is what gets saved.
		var t = VolumCurve.Evaluate(value);
		m_Mixer.SetFloat(_type.ToString(), Mathf.Lerp(-80, 0, t));
		PlayerPrefs.SetFloat(_type.ToString(), value);
	}

	public float GetVolum(VolumType _type)
	{
		// Returns 0 for a key never written; Start writes all three keys.
		return PlayerPrefs.GetFloat(_type.ToString());
	}

	private Dictionary<string, AudioClip> Dic_Clip = new Dictionary<string, AudioClip>();

	public void PlayClipShot(ButtonAudio _name)
	{
		if (_name == ButtonAudio.None) return;

		if (!AudioAssets.Dic_AudioButton.ContainsKey(_name))
		{
			Debug.LogError(string.Format("No audio clip [{0}] assets in !", _name.ToString()));
			return;
		}
		var Clip = AudioAssets.Dic_AudioButton[_name];
		// Each shot gets a fresh source parented here, destroyed once the clip's length has
		// passed, so overlapping sounds don't cut each other off.
		var audioSource = Instantiate(Obj_EffectAudio, transform);
		audioSource.name = _name.ToString();
		audioSource.PlayOneShot(Clip);
		Destroy(audioSource.gameObject, Clip.length);
	}

	private BGMAttenuation CurBGMAtt;
	public void PlayBGM(BGMAudio _name, float _delay = 0)
	{
		// The previous music object is told to stop before a new one replaces it in CurBGMAtt.
		if (CurBGMAtt != null) CurBGMAtt.Stop();
		CurBGMAtt = Instantiate(Obj_BGM, transform);
		CurBGMAtt.Play(AudioAssets.Dic_BGM[_name], _delay);
	}

	public void ClearEffectAudio()
	{
		// Destroys every child, which includes BGM objects made by PlayBGM, since both kinds are
		// parented to this transform.
		for (int i = 0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}
}
