/*
 * Shows a localized alert message and picks its buttons by whether a confirm callback is given.
 * OpenWindow sets the text and stores the callback, which ButtonEvent_Yes runs before closing;
 * ButtonEvent_No only closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class AlertWin : WindowBase
{
	public GameObject Root_BtnYN;
	public Button Btn_Close;
	public Text Label_Info;

	public void OpenWindow(EnumClass.TipsKey _key, Action _yesEvent, string _sysInfo = null)
	{
		OpenWin();

		var keyStr = _key.ToString();
		if (GameData.DataManger.Dic_Localization.ContainsKey(keyStr))
		{
			var data = GameData.DataManger.Dic_Localization[keyStr];
			// Only Chinese and English set the label here; with any other language the label keeps
			// the text it already had.
			switch (LocalizationManager.Instance.CurLanguage)
			{
				case LocalizationManager.Language.Chinese:{
					Label_Info.text = data.Chinese;
					break;
				}
				case LocalizationManager.Language.English:{
					Label_Info.text = data.English;
					break;
				}
			}
		}
		else
		{
			Label_Info.text = keyStr;
		}

		// Extra system detail is appended in parentheses, e.g. key text "Failed" with "404"
		// becomes "Failed(404)".
		if (!string.IsNullOrEmpty(_sysInfo))
		{
			Label_Info.text += "(" + _sysInfo + ")";
		}

		Event_Yes = _yesEvent;
		// With no callback only the close button shows; with one, the yes/no pair shows instead.
		Btn_Close.gameObject.SetActive(_yesEvent == null);
		Root_BtnYN.SetActive(_yesEvent != null);
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
	}

	private Action Event_Yes;
	public void ButtonEvent_Yes()
	{         
		if(Event_Yes!=null) Event_Yes.Invoke();
		CloseWindow();

	}

	public void ButtonEvent_No()
	{
		CloseWindow();
	}
}
