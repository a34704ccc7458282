/*
 * Serializable record linking a saved siege of a given type to a tower id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

[System.Serializable]
public class TowerSiegeSave
{
    public int id;
    public SiegeType type;
    public int towerId;
}
