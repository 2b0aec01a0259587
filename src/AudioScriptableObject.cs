/*
 * Asset that holds the audio clips, looked up by AudioManagement through its button-sound and
 * music enums. Each enum value maps to one clip.
 */
using System;
using UnityEngine;


[CreateAssetMenu(menuName = ("ScriptableObject/AudioAssets"))]
public class AudioScriptableObject : ScriptableObject
{
	[Serializable] public class AudioButtonDictionary : SerializableDictionary<AudioManagement.ButtonAudio, AudioClip> { }
	public AudioButtonDictionary Dic_AudioButton;

	[Serializable] public class AudioBGMDictionary : SerializableDictionary<AudioManagement.BGMAudio, AudioClip> { }
	public AudioBGMDictionary Dic_BGM;

}
