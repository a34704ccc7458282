/*
 * Finds the TowerSiege among its parents at Start and forwards the Shot and IdleAnim animation
 * events to it.
 */
using UnityEngine;

public class TowerSiegeAnim : MonoBehaviour{
    TowerSiege m_towerSiege;

    void Start(){
        m_towerSiege = GetComponentInParent<TowerSiege>();
    }

    public void Shot(){
        m_towerSiege?.Shot();
    }
    public void IdleAnim(){
        m_towerSiege?.IdleAnim();
    }
}
