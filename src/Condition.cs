/*
 * Empty asset type, created from the Condition menu entry, that holds no data.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "New Condition", menuName = "Condition")]
public class Condition : ScriptableObject
{
}
