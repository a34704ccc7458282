/*
 * Each time the object is enabled, fills a list with one SaveItem per .json file in the saves
 * folder, newest first. Rows report clicks through SetSelectedSave, and DeleteSave removes the
 * selected save and its row. An empty selectedSave means nothing is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SavesList : MonoBehaviour
{
    [SerializeField]
    GameObject              m_saveItemTemplate = null;
    [SerializeField]
    RectTransform           m_saveList = null;
    [SerializeField]
    VerticalLayoutGroup     m_VLG = null;
    [SerializeField]
    SaveItemMode            m_mode = 0;

    GameObject              m_selectedSaveGO = null;
    string                  m_selectedSave = "";



    void OnEnable()
    {
        UpdateSaveList();
    }

    void UpdateSaveList()
    {
        ClearSaveList();

        // Earlier rows were just destroyed, so the name is reset; m_selectedSaveGO stays stale,
        // but DeleteSave only touches it when the name is non-empty.
        m_selectedSave = "";

        if (!Directory.Exists(Application.persistentDataPath + "/saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/saves");
        }

        DirectoryInfo dirInfo = new DirectoryInfo(Application.persistentDataPath + "/saves/");
        FileInfo[] fileInfo = dirInfo.GetFiles("*.json");

        // Sort by last write time descending 
        Array.Sort(fileInfo, delegate(FileInfo f1, FileInfo f2) { return f2.LastWriteTime.CompareTo(f1.LastWriteTime); } );

        foreach (FileInfo f in fileInfo)
        {
            CreateSaveElement(Path.GetFileNameWithoutExtension(f.Name));
        }

        UpdateListHeight();
    }

    private void UpdateListHeight()
    {
        int childs = m_saveList.childCount;
        // Rows times template height plus the gaps between them, e.g. 3 rows of 40 with spacing 5
        // give 3*40 + 2*5 = 130.
        float newHeight = childs * m_saveItemTemplate.GetComponent<RectTransform>().sizeDelta.y + (childs - 1) * m_VLG.spacing;
        m_saveList.sizeDelta = new Vector2(m_saveList.sizeDelta.x, newHeight);
    }

    void CreateSaveElement(string name)
    {
        GameObject go = Instantiate(m_saveItemTemplate, m_saveList);

        go.GetComponent<SaveItem>().Init(this, name, m_mode);
    }

    void ClearSaveList()
    {
        while (m_saveList.childCount > 0)
        {
            Transform child = m_saveList.GetChild(0);
            // Detaching drops the child from childCount at once, since Destroy only takes effect
            // later; without it this loop would never end.
            child.parent = null;
            Destroy(child.gameObject);
        }
    }


    public string selectedSave
    {
        get
        {
            return m_selectedSave;
        }
    }

    public void SetSelectedSave(GameObject selectedSaveGO, string name)
    {
        m_selectedSaveGO = selectedSaveGO;
        m_selectedSave = name;
    }

    public void DeleteSave()
    {
        if (m_selectedSave != "")
        {
            Map.DeleteSave(m_selectedSave);
            // Detached so UpdateListHeight below already counts one row fewer.
            m_selectedSaveGO.transform.parent = null;
            Destroy(m_selectedSaveGO);
            m_selectedSaveGO = null;
            m_selectedSave = "";

            UpdateListHeight();
        }
    }
}
