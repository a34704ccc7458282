/*
 * Save menu whose input field is cleared each time the menu is enabled. SaveGameWithWarning
 * ignores an empty name. If a .json file for the name already exists, it opens the override box
 * for confirmation; otherwise it saves. SaveGame writes the map under the typed name and closes
 * the menu, which also hides the override box.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveGUI : IngameMenuGUI
{
    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private SavesList m_saveList;

    [SerializeField]
    private GameObject m_overrideSave;
    [SerializeField]
    private TMP_Text m_overrideMsg;

    private static SaveGUI m_instance;
    public static SaveGUI instance { get { return m_instance; } }

    public void Start()
    {
        m_instance = this;
        HideSaveOverride();
    }

    private void OnEnable()
    {
        inputField.text = "";
    }

    public void SaveGameWithWarning()
    {
        if (inputField.text != "")
        {
            // The check uses the path built by HandyFunctions.ShortSavePath with the .json
            // extension, while the raw name is what goes to Map.instance.Save.
            if (System.IO.File.Exists(HandyFunctions.ShortSavePath(inputField.text, ".json")))
            {
                SetOverrideMsgText(inputField.text);
                m_overrideSave.SetActive(true);
            }
            else
            {
                SaveGame();
            }
        }
    }

    public void SaveGame()
    {
        Map.instance.Save(inputField.text, false);
        Close();
    }

    public void Close()
    {
        MainGUI.instance.HideIngameMenu(this);
        HideSaveOverride();
    }

    public void SetSaveNameToSelectedSave()
    {
        inputField.text = m_saveList.selectedSave;
        // Also prepares the override text, so the box already names this save if it opens.
        SetOverrideMsgText(m_saveList.selectedSave);
    }

    private void SetOverrideMsgText(string msg)
    {
        m_overrideMsg.text = "Save \"" + msg + "\" already exist.\nOverride?";
    }

    public void HideSaveOverride()
    {
        m_overrideSave.SetActive(false);
    }
}
