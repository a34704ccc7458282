/*
 * Scales raw damage by a multiplier chosen by armor type and damage type. The table is built
 * lazily on the first GetDamage call: every pair starts at 1, and a fixed list of pairs is then
 * overridden.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageMatrix
{
    static List<List<float>> m_matrix = new List<List<float>>();

    public static float GetDamage(ArmorType armorType, DamageType damageType, float damage)
    {
        if (m_matrix.Count == 0)
            FillMatrix();

        // Rows are indexed by armor and columns by damage type, both by enum value, so both enums
        // must run from zero without gaps. Example: 25 SIEGE damage on FORTIFIED armor gives 100.
        return damage * m_matrix[(int)armorType][(int)damageType];
    }

    static void FillMatrix()
    {
        int armTypesCount = System.Enum.GetValues(typeof(ArmorType)).Length;
        int dmgTypesCount = System.Enum.GetValues(typeof(DamageType)).Length;

        for(int ar = 0; ar < armTypesCount; ++ar)
        {
            m_matrix.Add(new List<float>());
            for(int dm = 0; dm < dmgTypesCount; ++dm)
            {
                m_matrix[ar].Add(1f);
            }
        }

        AddVal(DamageType.NORMAL, ArmorType.LIGHT, 1.25f);
        AddVal(DamageType.NORMAL, ArmorType.HEAVY, 0.75f);

        AddVal(DamageType.PIERCING, ArmorType.LIGHT, 1.25f);

        AddVal(DamageType.ARROW, ArmorType.LIGHT, 1.25f);
        AddVal(DamageType.ARROW, ArmorType.HEAVY, 0.2f);
        AddVal(DamageType.ARROW, ArmorType.FORTIFIED, 0.25f);

        AddVal(DamageType.SIEGE, ArmorType.LIGHT, 1.25f);
        AddVal(DamageType.SIEGE, ArmorType.HEAVY, 0.75f);
        AddVal(DamageType.SIEGE, ArmorType.FORTIFIED, 4f);
    }

    static void AddVal(DamageType damage, ArmorType armor, float val)
    {
        // Negative multipliers are stored as zero, so damage is never turned into healing.
        if (val < 0f)
            val = 0f;
        m_matrix[(int)armor][(int)damage] = val;
    }
}
