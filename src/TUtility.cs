public static class TUtility
{
    private static readonly System.Random m_Random = new System.Random();

    public static System.Random GetRandom()
    {
        return m_Random;
    }

    /// <summary>
    /// The key's text in the current language, or the key itself when it has no entry.
    /// </summary>
    public static string GetLocalizationText(string _key)
    {
        LocalizatoinData data;
        if (GameData.DataManger == null || !GameData.DataManger.Dic_Localization.TryGetValue(_key, out data))
            return _key;
        return LocalizationManager.Instance.CurLanguage == LocalizationManager.Language.Chinese ? data.Chinese : data.English;
    }
}
