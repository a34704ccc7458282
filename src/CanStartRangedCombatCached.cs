/*
 * Holds one cached result for a grid target: a flag, an arrow speed and a haveBuilding value, set
 * together by Init.
 */
using UnityEngine;

public class CanStartRangedCombatCached
{
    public bool flag = false;
    public float arrowSpeed = 0;
    public Vector2Int target;
    public bool haveBuilding = false;


    public void Init(Vector2Int _target, bool _flag, float _arrowSpeed, bool _haveBuilding)
    {
        this.target = _target;
        this.flag = _flag;
        this.arrowSpeed = _arrowSpeed;
        this.haveBuilding = _haveBuilding;
    }
}
