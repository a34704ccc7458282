/*
 * Drives the in-world health bar of the AliveObject on the same GameObject. The bar is bound
 * lazily on the first Start or ShowHpBar call, whichever comes first, and is hidden at bind time
 * and on destroy.
 */
using UnityEngine;
using Pathfinding;

public class AliveObjectHpBar : MonoBehaviour
{
    [SerializeField]
    protected HpBarInWorld m_hpBarInWorld;

    bool m_allHpShowing = false;
    private bool m_init = false;

    void Start()
    {
        if (!m_init)
            Init();
    }

    void Update()
    {
        if (Game.IN_MAIN_MENU)
            return;
    }

    void Init()
    {
        m_init = true;

        if (m_hpBarInWorld != null)
        {
            m_hpBarInWorld.Init(GetComponent<AliveObject>());
        }

        ShowHpBar(false);
    }

    void OnApplicationFocus(bool focus)
    {
    }

    public void ShowHpBar(bool val, bool ignoreAllShowing = false)
    {
        if(!m_init)
        {
            Init();
        }

        // While m_allHpShowing is set, hide requests become show requests unless the caller passes
        // ignoreAllShowing.
        if (m_allHpShowing && !ignoreAllShowing)
            val = true;

        if(m_hpBarInWorld != null)
            m_hpBarInWorld.Show(val);
    }

    void OnDestroy()
    {
        ShowHpBar(false);
    }
}
