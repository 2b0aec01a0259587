/*
 * Plays a looping clip after an optional delay, ramping its volume in Update from wherever it
 * stands to the target over FadeTime seconds. Stop ramps it to zero, and the object destroys
 * itself when that ramp ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// One background music track: fades in when it starts and fades out before it is destroyed.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BGMAttenuation : MonoBehaviour
{
    public float FadeTime = 1f;

    private AudioSource m_Source;
    private bool m_Stop;
    private bool m_Fading;
    private float m_From;
    private float m_To;
    private float m_Time;

    void Awake()
    {
        m_Source = GetComponent<AudioSource>();
    }

    public void Play(AudioClip _clip, float _delay)
    {
        m_Source.volume = 0;
        m_Source.clip = _clip;
        m_Source.loop = true;
        StartCoroutine(WaitPlay(_delay));
    }

    IEnumerator WaitPlay(float _delay)
    {
        if (_delay > 0)
            yield return new WaitForSeconds(_delay);
        // Stop called during the delay skips playback, though its fade-out still runs and destroys
        // the object.
        if (m_Stop)
            yield break;
        m_Source.Play();
        Debug.Log("BGM: " + m_Source.clip.name);
        Fade(1);
    }

    public void Stop()
    {
        m_Stop = true;
        Fade(0);
    }

    void Fade(float _to)
    {
        // A fade starts from the current volume and always takes the full FadeTime, so stopping at
        // volume 0.4 still takes 1 second to reach 0.
        m_From = m_Source.volume;
        m_To = _to;
        m_Time = 0;
        m_Fading = true;
    }

    void Update()
    {
        if (!m_Fading)
            return;
        m_Time += Time.deltaTime;
        m_Source.volume = Mathf.Lerp(m_From, m_To, m_Time / FadeTime);
        if (m_Time < FadeTime)
            return;
        m_Fading = false;
        if (m_Stop)
            Destroy(gameObject);
    }
}
