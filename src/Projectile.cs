/*
 * Gives a projectile read-only access to damage data assigned in the Inspector.
 */
using UnityEngine;

public class Projectile : CachedMonoBehaviour
{
    [SerializeField]
    protected DamageDataSO m_damageDataSO;

    new public DamageDataSO damageData => m_damageDataSO;
}
