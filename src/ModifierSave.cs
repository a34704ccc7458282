/*
 * Serializable base for modifier saves, keyed by the owner's parent id.
 */
using UnityEngine;

[System.Serializable]
public class ModifierSave
{
    public int parentId;
}
