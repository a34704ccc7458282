/*
 * One tax option set in the inspector: its type, localization id, rate and mood penalty, which
 * TaxManager multiplies by the worker count. All values are exposed only through getters.
 */
using UnityEngine;

[System.Serializable]
public class Tax
{
    [SerializeField]
    private TaxType m_taxType;
    [SerializeField]
    private string m_localizedId = "";
    [SerializeField]
    private float m_tax;
    [SerializeField]
    private float m_moodPenalty;

    public TaxType type
    {
        get
        {
            return m_taxType;
        }
    }
    public string localizedInd
    {
        get
        {
            return m_localizedId;
        }
    }
    public float tax
    {
        get
        {
            return m_tax;
        }
    }
    
    
    
    public float moodPenalty
    {
        get
        {
            return m_moodPenalty;
        }
    }
}
