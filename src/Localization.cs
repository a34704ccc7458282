/*
 * Loads a spreadsheet exported as XML from Resources into a dictionary that maps each text id to
 * one string per language, and returns the string for the current or a requested language. A
 * lazily built singleton sets everything up on first use. It loads the table, then picks the
 * language from the saved preference or, when none is saved, from the Steam UI language or the
 * system language. Changing currentLanguage raises OnChangeLang and saves the choice to
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public enum Language
{
    /// <summary>
    /// NULL (-1) means "use the current language"; every other value, starting with EN at 0, is the
    /// index of its column in each dictionary entry.
    /// </summary>
    NULL = -1,
    EN,
    ES,
    DE,
    FR,
    IT,
    PT,
    SE,
    TR,
    RU,
    UA,
    CH_S,
    PT_BR,
    PL,
    KR,
    HU,
    FI,
    NOR,
    GR,
    RO,
    DK,
    CH_T,
    TH
};

public class Localization 
{
    static Language m_currentLanguage = Language.EN;

    static string m_fileName = "xmlLocalization";

    /// <summary>
    /// volatile together with the lock gives double-checked creation, so concurrent first callers
    /// build the table once.
    /// </summary>
    static volatile Localization m_instance;
    /// <summary>
    /// Set only after loading and language selection finish; GetText reads it to decide whether
    /// setup must still run.
    /// </summary>
    static bool m_createInstance = false;
    static object m_syncLock = new object();

    static XmlDocument xmlDoc = null;

    static Dictionary<string, string[]> m_locDict;

    public static Localization instance
    {
        get
        {
            if (m_instance == null)
            {
                lock (m_syncLock)
                {
                    if (m_instance == null)
                    {
                        m_instance = new Localization();
                        LoadXML();
                        LoadLanguageFromPlayerPrefs();

                        // The saved number is cast straight to Language, and -1 means nothing has
                        // been saved.
                        if (_langFromPlayerPrefs != -1)
                        {
                            m_currentLanguage = (Language)_langFromPlayerPrefs;
                        }
                        else
                        {
                            string lang = "";
                            if (BuildSettings.steamBuild)
                            {
                                lang = SteamManager.GetSteamUILanguage();
                            }
                            else if (BuildSettings.gogBuild)
                            {
                                lang = GetLanguageFromSystem();
                            }
                            else
                            {
                                lang = GetLanguageFromSystem();
                            }

                            // Writes the field directly rather than through the property, so a
                            // detected language is neither saved nor announced to OnChangeLang.
                            SetLanguage(lang);
                        }
                        m_createInstance = true;
                    }
                }
            }
            return m_instance;
        }
    }

    static void LoadXML()
    {
        // A second call keeps the existing table.
        if (m_locDict != null)
        {
            return;
        }
        
        m_locDict = new Dictionary<string, string[]>();

        TextAsset ta = (TextAsset)Resources.Load(m_fileName);

        xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(ta.text);

        FillDictionary();

        // After filling, the parsed XML is emptied and the text asset unloaded, so only the
        // dictionary stays in memory.
        xmlDoc.RemoveAll();

        Resources.UnloadAsset(ta);
    }


    public static Language currentLanguage
    {
        get
        {
            return m_currentLanguage;
        }
        set
        {
            // Assigning the same language does nothing. A change notifies subscribers first and
            // then stores the value.
            if (m_currentLanguage != value)
            {
                m_currentLanguage = value;

                instance.OnChangeLang?.Invoke();

                SaveLanguageInPlayerPrefs();
            }
        }
    }

    private static int _langFromPlayerPrefs = -1;
    const string LANGUAGE_SAVE_NAME = "LANGUAGE_SAVE_NAME";

    static void SaveLanguageInPlayerPrefs()
    {
        // Keeps the cached copy in step with PlayerPrefs, so later reads in this session see the
        // new choice.
        _langFromPlayerPrefs = (int)m_currentLanguage;
        PlayerPrefs.SetInt(LANGUAGE_SAVE_NAME, (int)m_currentLanguage);
    }

    static void LoadLanguageFromPlayerPrefs()
    {
        _langFromPlayerPrefs = PlayerPrefs.GetInt(LANGUAGE_SAVE_NAME, -1);
    }

    public delegate void OnChangeLanguage();
    public event OnChangeLanguage OnChangeLang;


    /// <summary>
    /// Reads m_locDict directly, so setup through instance or GetText must already have run. Tries
    /// numbers 1 to 99 and adds "tip_N" before "tip_N_pc" when each exists; keys tip_1 and tip_2_pc
    /// give ["tip_1", "tip_2_pc"].
    /// </summary>
    public static List<string> GetTipIds()
    {
        List<string> ids = new List<string>();

        for (int i = 1; i < 100; i++)
        {
            if (m_locDict.ContainsKey("tip_" + i))
            {
                ids.Add("tip_" + i);
            }

            if (m_locDict.ContainsKey("tip_" + i + "_pc"))
            {
                ids.Add("tip_" + i + "_pc");
            }
        }

        return ids;
    }

    public static string GetText(string _textID, Language _lang = Language.NULL)
    {
        // Ids are trimmed, so " menu " and "menu" find the same entry.
        _textID = _textID.Trim();

        if (m_createInstance == false)
        {
            var exampleInstance = instance;
        }

        Language curentLanguage = (_lang == Language.NULL) ? currentLanguage : _lang;

        string text = "";
        string isFirstLetterBig = "";
        if (m_locDict.ContainsKey(_textID))
        {
            text = m_locDict[_textID][(int)curentLanguage];
        }
        else
        {
            // A missing id returns a visible placeholder containing the id instead of throwing.
            text = "<text: " + _textID + " not found>";
        }

        // Covers cells that were never filled; see FillDictionary for why the last slot is null.
        if (text == null)
            text = "translate error";

        return text;
    }

    /// <summary>
    /// Takes the last "ss:Worksheet" under the root, then the last "Table" inside it, and reads
    /// each "Row". The first cell is the key, and cell j is stored at index j - 1 so that index 0
    /// lines up with EN. Example: a row with cells id, Hello and Hola gives "id" → ["Hello",
    /// "Hola", null], because the array has one slot per cell. A later row with the same key
    /// replaces an earlier one.
    /// </summary>
    static void FillDictionary()
    {
        XmlNodeList nodes = xmlDoc.DocumentElement.ChildNodes;
        XmlNode worksheetNode = null;
        int ncount = nodes.Count;
        XmlNode n = null;
        for (int i = 0; i < ncount; i++)
        {
            n = nodes.Item(i);
            if (n.Name == "ss:Worksheet")
            {
                worksheetNode = n;
            }
        }

        XmlNode subNode = null;

        ncount = worksheetNode.ChildNodes.Count;
        for (int i = 0; i < ncount; i++)
        {
            n = worksheetNode.ChildNodes.Item(i);
            if (n.Name == "Table")
            {
                subNode = n;
            }
        }

        XmlNodeList subNodes = subNode.ChildNodes;

        XmlNodeList rows = null;
        ncount = subNodes.Count;
        for (int i = 0; i < ncount; i++)
        {
            n = subNodes.Item(i);
            if (n.Name == "Row")
            {
                rows = n.ChildNodes;

                string s = rows.Item(0).InnerText;

                string[] _columns = new string[rows.Count];

                for (int j = 1; j < rows.Count; j++)
                {
                    _columns[j - 1] = rows.Item(j).InnerText;
                }

                m_locDict[s] = _columns;
            }
        }
    }

    /// <summary>
    /// Takes lower-case names in the Steam style and returns nothing. Any name without a case, such
    /// as "japanese" or "dutch", becomes EN.
    /// </summary>
    static void SetLanguage(string language)
    {
        Debug.Log("SetLanguage: " + language);

        switch (language)
        {
            case "english":
                m_currentLanguage = Language.EN;
                break;

            case "spanish":
                m_currentLanguage = Language.ES;
                break;

            case "german":
                m_currentLanguage = Language.DE;
                break;

            case "french":
                m_currentLanguage = Language.FR;
                break;

            case "italian":
                m_currentLanguage = Language.IT;
                break;

            case "portuguese":
                m_currentLanguage = Language.PT;
                break;

            case "swedish":
                m_currentLanguage = Language.SE;
                break;

            case "turkish":
                m_currentLanguage = Language.TR;
                break;

            case "russian":
                m_currentLanguage = Language.RU;
                break;

            case "ukrainian":
                m_currentLanguage = Language.UA;
                break;

            case "schinese":
                m_currentLanguage = Language.CH_S;
                break;

            case "brazilian":
                m_currentLanguage = Language.PT_BR;
                break;

            case "polish":
                m_currentLanguage = Language.PL;
                break;

            case "koreana":
                m_currentLanguage = Language.KR;
                break;

            case "hungarian":
                m_currentLanguage = Language.HU;
                break;


            case "finnish":
                m_currentLanguage = Language.FI;
                break;

            case "norwegian":
                m_currentLanguage = Language.NOR;
                break;

            case "greek":
                m_currentLanguage = Language.GR;
                break;

            case "romanian":
                m_currentLanguage = Language.RO;
                break;

            case "danish":
                m_currentLanguage = Language.DK;
                break;

            case "tchinese":
                m_currentLanguage = Language.CH_T;
                break;

            case "thai":
                m_currentLanguage = Language.TH;
                break;

            default:
                m_currentLanguage = Language.EN;
                break;
        }
    }

    /// <summary>
    /// Turns Unity's SystemLanguage into the names SetLanguage reads; anything unlisted, such as
    /// Finnish or Greek, becomes "english".
    /// </summary>
    static string GetLanguageFromSystem()
    {
        SystemLanguage lang = Application.systemLanguage;
        string result = "";

        switch (lang)
        {
            case SystemLanguage.English:
                result = "english";
                break;

            case SystemLanguage.Spanish:
                result = "spanish";
                break;

            case SystemLanguage.German:
                result = "german";
                break;

            case SystemLanguage.French:
                result = "french";
                break;

            case SystemLanguage.Italian:
                result = "italian";
                break;

            case SystemLanguage.Portuguese:
                result = "portuguese";
                break;

            case SystemLanguage.Swedish:
                result = "swedish";
                break;

            case SystemLanguage.Turkish:
                result = "turkish";
                break;


            case SystemLanguage.Russian:
                result = "russian";
                break;

            case SystemLanguage.Ukrainian:
                result = "ukrainian";
                break;

            case SystemLanguage.ChineseSimplified:
                result = "schinese";
                break;

            case SystemLanguage.Polish:
                result = "polish";
                break;

            case SystemLanguage.Korean:
                result = "koreana";
                break;

            case SystemLanguage.Hungarian:
                result = "hungarian";
                break;

            case SystemLanguage.Japanese:
                result = "japanese";
                break;

            case SystemLanguage.Dutch:
                result = "dutch";
                break;

            case SystemLanguage.Romanian:
                result = "romanian";
                break;

            case SystemLanguage.Thai:
                result = "thai";
                break;

            default:
                result = "english";
                break;

        }

        return result;
    }
}
