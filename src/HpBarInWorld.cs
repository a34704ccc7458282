/*
 * World-space health bar for one object. Init records the bar's starting x scale and chooses a
 * material by faction. While the bar is shown, it listens for health changes and sets its z scale
 * to the health fraction times that recorded scale.
 */
using UnityEngine;

public class HpBarInWorld : MonoBehaviour
{
    [SerializeField]
    private GameObject m_bar;
    [SerializeField]
    private Material m_playerMaterial;
    [SerializeField]
    private Material m_enemyMaterial;

    private float m_initScale = 1;
    private AliveObject m_aliveObj;

    public void Init(AliveObject aliveObj)
    {
        m_aliveObj = aliveObj;
        m_initScale = m_bar.transform.localScale.x;
       

        Material mat = m_playerMaterial;

        // Only agents of the ORCS faction get the enemy material; every other object keeps the
        // player material.
        if (aliveObj is Agent)
        {
            if ((aliveObj as Agent).faction == Factions.ORCS)
            {
                mat = m_enemyMaterial;
            }
        }

        m_bar.GetComponent<MeshRenderer>().material = mat;
    }

    public void Show(bool val)
    {
        gameObject.SetActive(val);

        if (val)
        {
            m_aliveObj.onHealthChanged += new AliveObject.HealthChangedHandler(HpChanged);
            HpChanged(m_aliveObj);
        }
        else
        {
            // Unsubscribing stops updates while hidden; the new handler matches the attached one
            // because delegates to the same method and target compare equal.
            m_aliveObj.onHealthChanged -= new AliveObject.HealthChangedHandler(HpChanged);
        }
    }

    private void HpChanged(AliveObject aliveObject)
    {
        Vector3 scale = m_bar.transform.localScale;
        scale.z = (aliveObject.health / aliveObject.maxHealth) * m_initScale;
        m_bar.transform.localScale = scale;
    }
}
