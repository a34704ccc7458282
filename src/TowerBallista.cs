/*
 * Ballista tower siege engine. It installs its own AI behavior before the base build, and it
 * exposes its rotating base, its shot point and its small cogwheel for turning and aiming.
 */
using UnityEngine;
using Pathfinding;

public class TowerBallista : TowerSiege
{
    [SerializeField]
    GameObject m_base;
    [SerializeField]
    Transform m_shotPos;
    [SerializeField]
    GameObject m_smallCogwheel;

    public override void Build(){
        // Assigned before base.Build, which calls Init on m_aiBehavior.
        m_aiBehavior = new TowerBallistaBehavior();

        base.Build();
    }

    protected override void Update(){
        base.Update();
    }

    public void RotateBase(Vector3 newAngle){
        Vector3 euler = m_base.transform.forward;
        euler.x = newAngle.x;
        // Only newAngle is applied to the base as Euler angles.
        m_base.transform.eulerAngles = newAngle;
    }

    public void RotateSmallCogwheel(float direction){
        Vector3 pos = m_smallCogwheel.transform.eulerAngles;

        // Scaled by frame time, so direction gives the sign and angularSpeed the degrees per
        // second.
        pos.z += direction * angularSpeed * Time.deltaTime;

        m_smallCogwheel.transform.eulerAngles = pos;
    }

    public bool BaseLookAtTrajectory(Vector3 trajectory){
        // The two vectors must lie within 0.1 of each other; forward is unit length, so a
        // trajectory of length 2 never matches.
        return Vector3.Magnitude(trajectory - m_base.transform.forward) < 0.1f;
    }

    public override void Shot(){
        base.Shot();
    }

    public Vector3 shotPosition{
        get{
            return m_shotPos.position;
        }
    }

    public Vector2 baseAngle{
        get{
            // The conversion to Vector2 drops z, leaving the x and y Euler angles.
            return m_base.transform.eulerAngles;
        }
    }

    public GameObject baseGO{
    get{
        return m_base;
    }
}
}
