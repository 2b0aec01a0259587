/// <summary>
/// Holds the language the texts are shown in.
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

    public Language CurLanguage = Language.English;
}
