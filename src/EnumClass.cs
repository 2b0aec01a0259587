/// <summary>
/// Holds the shared enums for alert text keys, window prefab ids and UI close events, plus helpers
/// that build icon path strings.
/// </summary>
public class EnumClass
{
	public enum CloseUIEvent
	{
		None = 0,
		/// <summary>
		/// 关闭全部
		/// </summary>
		ClossAll = 1,
		/// <summary>
		/// 关闭当前
		/// </summary>
		CloseCurrent = 2,
	}

	#region Enum

	public enum TipsKey
	{
		None = 0,

		/// <summary>
		/// The names double as localization lookup keys in AlertWin, so renaming a member breaks
		/// its text lookup.
		/// </summary>
		quit_Sure = 1,

		Alert_OpenSoon = 2,

		Alert_Surrender = 3,

		Alert_BuyRemoveAdsSuccess = 4,

		Alert_BuyRemoveAdsFail = 5,

		Alert_AlreadyBuy = 6,

		Alert_GameSaveDownloadFail = 7,

		Alert_DestroyEnemyShip = 8,

		Alert_AdsGet500Gold = 9,

		Alert_PutShipFirst = 10,

		Alert_PleaseLoginGooglePlay = 11,

		#region 本地字库缓存需要

		/// <summary>
		/// Numbered far from the alert keys, keeping the two groups apart.
		/// </summary>
		CN_ge = 1000001,

		#endregion

	}
	public enum WindowPrefabName
	{
		/// <summary>
		/// Ids are grouped by thousands: 1xxxx general windows, 2xxxx formation, 3xxxx battle,
		/// 4xxxx shop.
		/// </summary>
		UIRoot = 10001,
		Window_Login = 10002,
		Window_Alert = 10003,
		Window_Setting = 10004,
		Window_MessageInfo = 10005,

		Window_Formation = 20001,

		Window_Battle = 30001,
		Window_BattleResult = 30002,
		Window_MatchMaking = 30003,
		Window_Shop = 40001,
		Window_TipsFloating = 99002,
	}
	public static string Path_Icon_Ship(string _id)
	{
		// Path_Icon_Ship("7") gives "Icon/Ship/7".
		return "Icon/Ship/" + _id;
	}

	public static string Path_Icon_Item(string _id)
	{
		return "Icon/Item/" + _id;
	}
	#endregion
}
