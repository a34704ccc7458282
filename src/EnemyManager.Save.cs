/*
 * Serializable save data: an attack cell id and a list of cell ids.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class EnemyManagerSave
{
    public int m_attackCellId;
    public List<int> m_addAttackCellIds = new List<int>();
}
