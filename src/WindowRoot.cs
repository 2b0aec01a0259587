/*
 * Animates one part of a window. Opening drives a value from 0 to 1 over 0.3 s, and closing drives
 * it from 1 to 0 over 0.2 s. Each step sets the alpha and moves the part between an offset start
 * and the position saved in Awake. IsOpen is set before any animation check, so it holds even for
 * parts without animation. After the close tween, the owning window is told to finish closing.
 */
using UnityEngine;

/// <summary>
/// An animated part of a window: fades AlphaTarget and slides in from RootMoveType's side. iTween
/// calls the private RootAnime_ methods by name.
/// </summary>
public class WindowRoot : MonoBehaviour
{
    public enum MoveType
    {
        None,
        FromLeft,
        FromRight,
        FromTop,
        FromBottom,
    }

    public MoveType RootMoveType = MoveType.None;
    public CanvasGroup AlphaTarget;
    public bool CloseAnime = true;
    [HideInInspector]
    public bool IsOpen;

    private Vector3 m_OriginPos;

    void Awake()
    {
        m_OriginPos = transform.localPosition;
    }

    bool HasAnime
    {
        get { return AlphaTarget != null || RootMoveType != MoveType.None; }
    }

    public void RootAnime_Open()
    {
        IsOpen = true;
        if (!HasAnime)
            return;
        // Stopping running tweens keeps an unfinished close from carrying on and reaching
        // RootAnime_CloseEnd after this reopen.
        iTween.Stop(gameObject, false);
        // Applying 0 first puts the part at its start alpha and position before the first tween
        // step.
        RootAnime_Update(0);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.3f, "easeType", iTween.EaseType.easeOutCirc, "onupdate", "RootAnime_Update"));
    }

    public void RootAnime_Close()
    {
        IsOpen = false;
        // With CloseAnime false no tween runs, so RootAnime_CloseEnd is not reached from this
        // method.
        if (!HasAnime || !CloseAnime)
            return;
        iTween.Stop(gameObject, false);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.2f, "easeType", iTween.EaseType.easeInCubic, "onupdate", "RootAnime_Update", "oncomplete", "RootAnime_CloseEnd"));
    }

    private void RootAnime_Update(float _value)
    {
        if (AlphaTarget != null)
            AlphaTarget.alpha = _value;
        if (RootMoveType == MoveType.None)
            return;
        // FromTop is not listed below, so it keeps this offset: at 0 the part is 500 units above
        // its origin, at 0.5 it is 250 above.
        Vector3 offset = new Vector3(0, 500, 0);
        switch (RootMoveType)
        {
            case MoveType.FromLeft: offset = new Vector3(-500, 0, 0); break;
            case MoveType.FromRight: offset = new Vector3(500, 0, 0); break;
            case MoveType.FromBottom: offset = new Vector3(0, -500, 0); break;
        }
        transform.localPosition = Vector3.Lerp(m_OriginPos + offset, m_OriginPos, _value);
    }

    // The window finishes closing here, unless it was opened again (or only hidden) meanwhile.
    private void RootAnime_CloseEnd()
    {
        WindowBase win = GetComponentInParent<WindowBase>();
        if (!IsOpen && win != null && !win.IsOpen)
            win.SendMessage("DoCloseEvent");
    }
}
