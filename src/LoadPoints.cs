/*
 * Turns a text of point sets into prefab instances under this object: Update re-parses m_pointsStr
 * into m_pointsSet every frame, and Prev and Next move the index, clamped to the set range, then
 * replace the children with the chosen set. Prev and Next rely on Load having filled m_pointsSet.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadPoints : MonoBehaviour
{
    [SerializeField]
    private string m_pointsStr = "";

    [SerializeField]
    private GameObject m_pointPref;

    [SerializeField]
    private int m_currentIndex;

    [SerializeField, HideInInspector]
    private string[] m_pointsSet;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Load();
    }

    public void Prev()
    {
        m_currentIndex--;

        if(m_currentIndex < 0)
        {
            m_currentIndex = 0;
        }

        LoadOneString(m_currentIndex);
    }

    public void Next()
    {
        m_currentIndex++;

        if(m_currentIndex >= m_pointsSet.Length - 1)
        {
            m_currentIndex = m_pointsSet.Length - 1;
        }

        LoadOneString(m_currentIndex);
    }

    /// <summary>
    /// Each '[' starts a set and text up to its first ']' is dropped: "[a]1;2|3;4[b]5;6" yields
    /// "1;2|3;4" and "5;6". Text before the first '[' is ignored.
    /// </summary>
    public void Load()
    {
        string[] str = m_pointsStr.Split('[');
        m_pointsSet = new string[str.Length - 1];

        for(int i = 1; i < str.Length; i++)
        {
            str[i] = str[i].Remove(0, str[i].IndexOf(']') + 1);
            m_pointsSet[i - 1] = str[i];
        }
    }

    private void LoadOneString(int index)
    {
        Clear();

        string s = m_pointsSet[index];

        // Points are split by '|', x and y by ';', and y is placed on the z axis.
        string[] pointsData = s.Split('|');

        for(int i = 0; i < pointsData.Length; i++)
        {
            float x = float.Parse(pointsData[i].Split(';')[0]);
            float y = float.Parse(pointsData[i].Split(';')[1]);

            GameObject o = Instantiate(m_pointPref);
            o.transform.SetParent(transform);
            o.transform.position = new Vector3(x, 0, y);
            o.name = "p" + i;
        }
    }

    public void Clear()
    {
        // Detaching before DestroyImmediate makes childCount fall on every pass.
        while(transform.childCount > 0)
        {
            GameObject o = transform.GetChild(0).gameObject;
            o.transform.SetParent(null);
            DestroyImmediate(o);
        }
    }
}
