/*
 * Runs a worker as a healer: it is switched into healer mode at a slowed pace, then each frame
 * either heals its current target or wanders around its workplace. While a target is set, the
 * worker stands still and the target gains 2 HP per second with one looping heal effect attached.
 * The target is dropped when it is at full health or leaves the captured area, and either case
 * stops the effect. Without a target the worker walks to random points 2 to 3 units from the
 * workplace and, on arrival, either pauses for 5 to 15 seconds or picks a new point at once. Exit
 * undoes the healer mode and the speed change.
 */
using System.Collections.Generic;
using UnityEngine;

public class Healing : BaseTask
{
    private WorkerAgent m_worker;

    /// <summary>
    /// Seconds left in an idle pause; counted down only while m_stand is set and no target is held.
    /// </summary>
    private float m_standTime;
    /// <summary>
    /// Set both while pausing idly and while healing. After a heal ends the countdown resumes, and
    /// a leftover time of 0 or less makes the next frame pick a new point.
    /// </summary>
    private bool m_stand;

    private float m_minStandTime = 5.0f;
    private float m_maxStandTime = 15.0f;

    private Agent m_targetAgent;
    private WorkerAgent m_targetWorker;

    private float m_healPerSecond = 2.0f;

    /// <summary>
    /// Holds at most one effect per heal, because a new one is created only when the list is empty
    /// and StopFX empties it.
    /// </summary>
    private List<GameObject> m_healFX = new List<GameObject>();

    /// <summary>
    /// Each call returns a new task, so no fields are shared between agents.
    /// </summary>
    public static Healing Instance()
    {
        return new Healing();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        // Clears what an earlier run may have left, because every field holds per-run state.
        m_standTime = 0.0f;
        m_stand = false;
        m_targetAgent = null;
        m_targetWorker = null;

        m_healPerSecond = 2.0f;
        m_healFX = new List<GameObject>();

        m_worker = agent as WorkerAgent;
        m_worker.BecomeHealer();
        m_worker.SetMoveSpeedMultiplier(0.3f);

        FindHealTarget();

        // The worker only gets a wander point when no target was found; otherwise it starts in the
        // healing branch.
        if(m_targetAgent == null && m_targetWorker == null)
        {
            FindNextPoint();
        }

        m_worker.PlayWalkAnim();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        // Targets are checked before the search, so one outside the captured area is released
        // first.
        CheckCurrentTarget();

        FindHealTarget();

        if(m_targetAgent != null || m_targetWorker != null)
        {
            if(!m_stand)
            {
                m_stand = true;
                m_worker.EnableNavAIMovement(false);
            }

            if(m_targetAgent != null)
            {
                m_targetAgent.isHealing = true;

                // Healing scales with frame time: at 2 per second and a 0.02 s frame, 0.04 HP is
                // added.
                m_targetAgent.HealHp(m_healPerSecond * Time.deltaTime, true);

                if(m_healFX.Count == 0)
                {
                    var healFx = FXManager.instance.CreateFX(FX_TYPE.INFINITE_HEAL, m_targetAgent.position + Vector3.up * 0.5f);
                    healFx.transform.SetParent(m_targetAgent.transform);
                    m_healFX.Add(healFx);
                }

                // Checked after this frame's heal, so the frame that fills the bar also ends the
                // heal.
                if (m_targetAgent.fullHealth)
                {
                    StopFX();
                    m_worker.PlayWalkAnim();
                    m_targetAgent.isHealing = false;
                    m_targetAgent = null;
                }
            }

            if (m_targetWorker != null)
            {
                m_targetWorker.HealHp(m_healPerSecond * Time.deltaTime, false);
                m_targetWorker.isHealing = true;

                if (m_healFX.Count == 0)
                {
                    var healFx = FXManager.instance.CreateFX(FX_TYPE.INFINITE_HEAL, m_targetWorker.position + Vector3.up * 0.5f);
                    healFx.transform.SetParent(m_targetWorker.transform);
                    m_healFX.Add(healFx);
                }

                if (m_targetWorker.fullHealth)
                {
                    StopFX();
                    m_worker.PlayWalkAnim();
                    m_targetWorker.isHealing = false;
                    m_targetWorker = null;
                }
            }

            return TaskStatus.NOT_COMPLETED;
        }

        // Reached only with no target, so movement switched off for healing is turned back on
        // here.
        if(!m_worker.navAI.canMove)
        {
            m_worker.EnableNavAIMovement(true);
        }

        if(m_stand)
        {
            m_standTime -= Time.deltaTime;

            if(m_standTime <= 0.0f)
            {
                m_stand = false;
                FindNextPoint();
            }
        }
        else
        {
            // An arrival means a path was found and its end reached. Half the time the worker
            // pauses, otherwise it heads straight to a new point.
            if(m_worker.pathFound && m_worker.navAI.reachedEndOfPath)
            {
                if(Random.value <= 0.5f)
                {
                    m_standTime = Random.Range(m_minStandTime, m_maxStandTime);
                    m_stand = true;
                }
                else
                {
                    m_stand = false;
                    FindNextPoint();
                }
            }
        }

        agent.UpdateRunAnimBlend(false);
        

        return TaskStatus.NOT_COMPLETED;
    }
    public override void Exit(BaseAgent agent)
    {
        // Undoes the speed multiplier and the healer switch made in Enter.
        m_worker.SetBaseMoveSpeed(false);
        m_worker.BecomeWorker();
        m_worker.RemoveCondition(Conditions.HEALER);
    }

    /// <summary>
    /// Stops emission on each effect's particle system and forgets the objects. They stay parented
    /// to the former target and are not destroyed here.
    /// </summary>
    private void StopFX()
    {
        m_healFX.ForEach((x) =>
        {
            x.GetComponentInChildren<ParticleSystem>().Stop();
        });

        m_healFX.Clear();
    }

    /// <summary>
    /// Drops any target whose position is no longer inside the captured area, clearing its healing
    /// flag and the effect.
    /// </summary>
    private void CheckCurrentTarget()
    {
        if (m_targetAgent != null && !Map.instance.IsPointInCapturedArea(m_targetAgent.position))
        {
            StopFX();
            m_targetAgent.isHealing = false;
            m_targetAgent = null;
            m_worker.PlayWalkAnim();
        }

        if (m_targetWorker != null && !Map.instance.IsPointInCapturedArea(m_targetWorker.position))
        {
            StopFX();
            m_targetWorker.isHealing = false;
            m_targetWorker = null;
            m_worker.PlayWalkAnim();
        }
    }

    private void FindHealTarget()
    {
    }

    /// <summary>
    /// Samples a point on a ring 2 to 3 units around the workplace; the unit-circle sample is
    /// normalized to a direction before scaling. Sampling repeats while the point is outside the
    /// cell's rounded area and also collides with the workplace building.
    /// </summary>
    private void FindNextPoint()
    {
        Vector3 point = Vector3.zero;

        do
        {
            point = m_worker.workPlace.position + HandyFunctions.XYtoXYZ(Random.insideUnitCircle, 0.0f).normalized * Random.Range(2.0f, 3.0f);
        }
        while (!m_worker.workPlace.cell.IsPointInCell(point, MapCell.CellAreaType.OUTSIDE_ROUNDED) &&
            m_worker.workPlace.IsPointCollideWithBuilding(point));

        m_worker.SetTargetPos(point, false);
    }
}
