/*
 * Opens with the localized text for a tips key and closes itself two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short notice that closes itself after a couple of seconds.
/// </summary>
public class MessageInfoWin : WindowBase
{
    public Text Label_Info;

    private Coroutine Co_AutoClose;

    public void OpenWindow(EnumClass.TipsKey _key)
    {
        OpenWin();
        Label_Info.text = TUtility.GetLocalizationText(_key.ToString());
        // Stopping the earlier coroutine makes a reopen restart the two seconds rather than close
        // early.
        if (Co_AutoClose != null)
            StopCoroutine(Co_AutoClose);
        Co_AutoClose = StartCoroutine(AutoClose());
    }

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(2f);
        Co_AutoClose = null;
        CloseWindow();
    }
}
