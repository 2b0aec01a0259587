/*
 * Base behaviour for a UI window on a Canvas with a CanvasGroup, shown and hidden through the
 * group's alpha and raycast blocking. OpenWin places the window's sorting order ten above
 * LobbyControl's current window and makes this window current. It then resets the position if
 * configured and plays each WindowRoot open animation. CloseWindow removes the window from
 * LobbyControl and plays the close animations. When no moving or fading root has CloseAnime set,
 * it instead deactivates the object at once and may destroy it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(GraphicRaycaster))]
public class WindowBase : MonoBehaviour
{
    /// <summary>
    /// When true, opening registers this window with LobbyControl as current and closing removes it
    /// by WindowName.
    /// </summary>
    [SerializeField]
    private bool SetToCurrentWin = true;

    [Tooltip("本界面所占Z轴宽度（SetToCurrentWin=true时有用）")]
    public int DepthZ = 100;

    public EnumClass.WindowPrefabName WindowName;

    public WindowRoot[] WinRoot;

    [SerializeField]
    private OpenEventType OpenEvent;

    [SerializeField]
    private CloseEventType CloseEvent;

    /// <summary>
    /// A non-zero value becomes the canvas sorting order on close. With StaticDepth, SetPanelDepth
    /// overwrites it.
    /// </summary>
    [Tooltip("0 use open depth to close.")]
    [SerializeField]
    private int CloseDepth;

    /// <summary>
    /// When true, OpenWin keeps this window's depth instead of placing it above the current window.
    /// </summary>
    [SerializeField]
    private bool StaticDepth;

    // Dragable window
    [SerializeField]
    private bool CanDrag;

    public bool ShowPreWin;

    public enum OpenEventType
    {
        ResetPosition,
        Nothing,
    }

    public enum CloseEventType
    {
        Delet,
        Nothing,
    }

    public Canvas[] ChildPanel;

    public bool SetCurrentWin
    {
        get
        {
            return SetToCurrentWin;
        }
    }

    private Canvas m_Panel;
    private CanvasGroup m_Group;

    public bool IsOpen { get { return _isOpen; } }
    private bool _isOpen;

    /// <summary>
    /// Reads as shown only when alpha is exactly 1. Setting it also toggles raycast blocking, so a
    /// hidden window takes no clicks.
    /// </summary>
    public bool IsShow
    {
        get
        {
            return m_Group.alpha == 1;
        }
        set
        {
            m_Group.alpha = (value ? 1 : 0);
            m_Group.blocksRaycasts = value;
        }
    }

    protected void Awake()
    {
        InitWinow();
    }

    /// <summary>
    /// Runs once; the m_Panel check lets OpenWin call it in case Awake has not run. The window
    /// starts invisible with alpha 0.
    /// </summary>
    void InitWinow()
    {
        if (m_Panel != null)
            return;

        m_Panel = gameObject.GetComponent<Canvas>();
        m_Group = gameObject.GetComponent<CanvasGroup>();
        m_Group.alpha = 0;
    }

    void UpdatePanelRect()
    {
        AdjustRectToScreen();
    }

    public virtual void AdjustRectToScreen()
    {
    }

    protected void OpenWin()
    {
        if (_isOpen)
            return;

        InitWinow();
        if (SetToCurrentWin && LobbyControl.Instance != null)
        {

            if (LobbyControl.Instance.CurrentOpenWindow != null && LobbyControl.Instance.CurrentOpenWindow != this && !StaticDepth)
            {
                // For example, if the current window sorts at 20, this one moves to 30 and its
                // child canvases shift by the same 10.
                SetPanelDepth(LobbyControl.Instance.CurrentOpenWindow.GetPanelDepth() + 10);
            }

            if (LobbyControl.Instance.CurrentOpenWindow != this)
            {
                LobbyControl.Instance.CurrentOpenWindow = this;
            }
        }

        DoOpenEvent();
        _isOpen = true;
    }

    public virtual void CloseWindow()
    {
        if (_isOpen == false)
            return;

        // Cleared before the close animation so a second CloseWindow call returns at once.
        _isOpen = false;
        if (SetToCurrentWin && LobbyControl.Instance != null)
        {

            LobbyControl.Instance.RemoveLobbyWindow(WindowName);
        }
        AnimeClose();
    }

    private void AnimeOpen()
    {
        for (int i = 0; i < WinRoot.Length; i++)
        {
            WinRoot[i].RootAnime_Open();
        }
    }

    private void AnimeClose()
    {
        if (CloseDepth != 0)
        {
            m_Panel.sortingOrder = CloseDepth;
        }
        bool nokey = false;

        for (int i = 0; i < WinRoot.Length; i++)
        {
            if (WinRoot[i].RootMoveType != WindowRoot.MoveType.None || WinRoot[i].AlphaTarget != null)
            {
                if (WinRoot[i].CloseAnime)
                {
                    nokey = true;
                    break;
                }
            }
        }

        // With no close animation to wait for, the close event runs immediately. Otherwise every
        // root gets RootAnime_Close and DoCloseEvent is not called here.
        if (!nokey)
        {
            DoCloseEvent();
            return;
        }

        for (int i = 0; i < WinRoot.Length; i++)
        {
            WinRoot[i].RootAnime_Close();
        }
    }

    /// <summary>
    /// Toggles visibility without changing IsOpen or LobbyControl, then plays the open or close
    /// animation on every root.
    /// </summary>
    public void ShowWin(bool _isshow)
    {
        IsShow = _isshow;
        for (int i = 0; i < WinRoot.Length; i++)
        {
            if (IsShow)
            {
                WinRoot[i].RootAnime_Open();
            }
            else
            {
                WinRoot[i].RootAnime_Close();
            }
        }
    }

    private void DoOpenEvent()
    {
        IsShow = true;
        m_Group.alpha = 1;
        gameObject.SetActive(true);
        switch (OpenEvent)
        {
            case OpenEventType.Nothing:
                break;
            case OpenEventType.ResetPosition:
                transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
                break;
        }
        AnimeOpen();
    }

    /// <summary>
    /// Stops iTween animations on this object, hides and deactivates it, and marks it and each root
    /// closed. Delet also destroys the object and unloads unused assets.
    /// </summary>
    private void DoCloseEvent()
    {
        iTween.Stop(gameObject, true);
        m_Group.alpha = 0;
        gameObject.SetActive(false);
        _isOpen = false;
        for (int i = 0; i < WinRoot.Length; i++)
        {
            WinRoot[i].IsOpen = false;
        }
        switch (CloseEvent)
        {
            case CloseEventType.Nothing:
                break;
            case CloseEventType.Delet:
                UnityEngine.Object.Destroy(gameObject);
                Resources.UnloadUnusedAssets();
                break;
        }
    }

    protected void SetCloseDepth(int _depth)
    {
        CloseDepth = _depth;
    }

    public int GetPanelDepth()
    {
        return m_Panel.sortingOrder;
    }

    public void SetPanelDepth(int _depth)
    {
        // Moving from 20 to 30 gives an offset of 10. Adding it to each child canvas keeps their
        // order relative to the main canvas the same.
        int nSubValue = _depth - m_Panel.sortingOrder;
        for (int i = 0; i < ChildPanel.Length; i++)
        {
            ChildPanel[i].sortingOrder += nSubValue;
        }
        m_Panel.sortingOrder = _depth;
        // With StaticDepth, the new depth is also stored as CloseDepth, so closing keeps this
        // depth.
        if (StaticDepth)
        {
            CloseDepth = _depth;
        }
    }
}
