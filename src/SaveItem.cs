/*
 * A clickable row in a save list: SavesList calls Init with itself, the save name and the mode,
 * and a click marks this row as that list's selection before acting on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class SaveItem : MonoBehaviour
{
    [SerializeField]
    TMP_Text    m_text = null;
    SaveItemMode m_mode;
    SavesList   m_savesList = null;


    public void Init(SavesList savesList, string text, SaveItemMode mode)
    {
        m_savesList = savesList;
        m_text.text = text;
        m_mode = mode;
    }

    public void OnClick()
    {
        switch (m_mode)
        {
            case SaveItemMode.LOAD_LEVEL:
            {
                m_savesList.SetSelectedSave(gameObject, m_text.text);
                
                // The label text doubles as the save name, so settings are loaded by that name and
                // shown with it.
                NewGameSettings settings = NewGameSettings.LoadSettings(m_text.text);
                LoadGUI.instance.gameSettingsInfoGUI.Show(m_text.text, settings);
            }
            break;

            case SaveItemMode.SAVE_LEVEL:
                m_savesList.SetSelectedSave(gameObject, m_text.text);
                SaveGUI.instance.SetSaveNameToSelectedSave();
                
                break;
        }
    }
}
