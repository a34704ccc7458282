/*
 * Holds the summon spell panel. It registers itself as the static instance on Start and hides the
 * panel until ShowSummonSpell turns it on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_summonSpell;

    private static MagicGUI m_instance;
    public static MagicGUI instance { get { return m_instance; } }

    void Start()
    {
        m_instance = this;

        ShowSummonSpell(false);
    }

    void Update()
    {
        
    }

    public void ShowSummonSpell(bool flag)
    {
        m_summonSpell.SetActive(flag);
    }
} 
