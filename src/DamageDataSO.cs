/*
 * Asset describing one damage source: area radius, damage type, stun, push and ragdoll forces.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "damage data", menuName = "Data/Damage data")]
public class DamageDataSO : ScriptableObject
{
    public float radius;

    [Space(10f)]
    public DamageType damageType;

    public float baseStunDamage;

    [Space(10f)]
    public float basePushForce;

    public bool ragdollPushAsExplotion;

    [Space(10f)]
    public float baseDamage = 10f;

    [Space(10f)]
    public float ragdollPushForce = 50f;

    public float ragdollExplotionRadius = 1.5f;

    /// <summary>
    /// Overwrites baseDamage on this instance, which the damage property then reports.
    /// </summary>
    public void SetDamage(float damage)
    {
        baseDamage = damage;
    }

    public float damage => baseDamage;

    /// <summary>
    /// Builds a runtime instance with every numeric field zeroed and the explosion flag off, while
    /// damageType keeps its default value.
    /// </summary>
    public static DamageDataSO GetClearDD()
    {
        DamageDataSO damageData = ScriptableObject.CreateInstance<DamageDataSO>();
        damageData.radius = 0f;
        damageData.baseDamage = 0f;
        damageData.baseStunDamage = 0f;
        damageData.basePushForce = 0f;
        damageData.ragdollPushForce = 0f;
        damageData.ragdollExplotionRadius = 0f;
        damageData.ragdollPushAsExplotion = false;
        return damageData;
    }
}
