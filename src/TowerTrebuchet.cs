/*
 * Trebuchet weapon that assigns its TrebuchetBehavior before the base Build runs.
 */
using UnityEngine;

public class TowerTrebuchet : TowerSiege
{
    public override void Build(){
        m_aiBehavior = new TrebuchetBehavior();

        base.Build();
    }
}
