/*
 * Empty asset type, also listed under the Condition menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Condition", menuName = "Condition")]
public class ConditionSO : ScriptableObject
{
}
