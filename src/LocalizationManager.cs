using UnityEngine;

/// <summary>
/// Holds the language the texts are shown in, Chinese when the device's language is Chinese.
/// </summary>
public class LocalizationManager
{
    public enum Language
    {
        Chinese,
        English,
    }

    private static LocalizationManager m_Instance;
    public static LocalizationManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new LocalizationManager();
            return m_Instance;
        }
    }

    public Language CurLanguage = Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified
        || Application.systemLanguage == SystemLanguage.ChineseTraditional ? Language.Chinese : Language.English;
}
