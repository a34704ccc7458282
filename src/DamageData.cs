/*
 * Describes one hit: who dealt it, where, in which direction, and multipliers for damage and push
 * force. The base values come from a DamageDataSO asset. Because the per-hit modifiers live on
 * this object, several hits can share one asset, and each getter combines asset values with the
 * modifiers when read.
 */
using UnityEngine;

public class DamageData
{
    public Agent attacker;
    public Vector3 position;
    private Vector3 m_damageDir = new Vector3(0, 0, 0);
    private float m_damageModifier = 1;
    private float m_pushForceModifier = 1;
    private DamageDataSO m_ddSO;

    public DamageData(float _damage)
    {
        // Creates a new asset typed PURE for a plain amount, so this hit owns its asset instead of
        // sharing one.
        m_ddSO = ScriptableObject.CreateInstance<DamageDataSO>();
        m_ddSO.damageType = DamageType.PURE;
        m_ddSO.SetDamage(_damage);
    }

    public DamageData(Agent _attacker, DamageDataSO dd)
    {
        attacker = _attacker;
        m_ddSO = dd;
    }
    /// <summary>
    /// Copies only the attacker and the asset reference; direction, position and modifiers start at
    /// their defaults.
    /// </summary>
    public DamageData(DamageData dd)
    {
        attacker = dd.attacker;
        m_ddSO = dd.m_ddSO;
    }
    public void SetDamageDirrection(Vector3 dirrection)
    {
        m_damageDir = dirrection.normalized;

        if (m_ddSO.basePushForce > 0)
        {
            float radiusModifier = 1;

            if (m_ddSO.radius > 0)
            {
                // m_damageDir was just normalized, so its magnitude is 1, or 0 for a zero vector.
                // With radius 4 the modifier becomes 1 - 1/4 = 0.75, then 0.75 * 0.5 + 0.5 =
                // 0.875.
                radiusModifier = 1 - (m_damageDir.magnitude / m_ddSO.radius);
                radiusModifier = radiusModifier * 0.5f + 0.5f;
            }
            
            // Kept with this hit, so the shared asset's force stays as it is.
            m_pushForceModifier = radiusModifier;
        }

    }

    public void SetPosition(Vector3 pos)
    {
        position = pos;
    }

    public Vector3 pushForce
    {
        // Zero until SetDamageDirrection sets a direction.
        get { return m_damageDir * m_ddSO.basePushForce * m_pushForceModifier;}
    }

    public Vector3 damageDir
    {
        get { return m_damageDir; }
    }

    public void SetDamageModifier(float modifier)
    {
        m_damageModifier = modifier;
    }

    public float damage
    {
        get { return m_ddSO.damage * m_damageModifier; }
    }

    public float stunDamage
    {
        get { return m_ddSO.baseStunDamage; }
    }
    public float ragdollPushForce
    {
        get { return m_ddSO.ragdollPushForce; }
    }
    public float ragdollExplotionRadius
    {
        get { return m_ddSO.ragdollExplotionRadius; }
    }
    public bool ragdollPushAsExplotion
    {
        get { return m_ddSO.ragdollPushAsExplotion; }
    }
    public DamageType damageType
    {
        get { return m_ddSO.damageType; }
    }
}
