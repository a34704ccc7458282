/*
 * Makes a worker construct a building. Enter registers the worker as the builder of its
 * builderTarget, starts the building process and sets a look aim toward the building. Stand's
 * inherited update turns the worker, and only after it faces the building does the hammer
 * animation start and progress advance each frame. The task completes when the building reports
 * isBuild, and fails if the building is null, dead or flagged for disassembly. Exit stops the
 * process and, unless the worker keeps moving while working, clears the builder links on both
 * sides.
 */
using UnityEngine;

public class Build : Stand
{
    private WorkerAgent m_worker;
    private BaseBuilding m_buildingToBuild;
    private bool m_animPlaying;

    public static Build Instance()
    {
        return new Build();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_animPlaying = false;
        m_worker = baseAgent as WorkerAgent;
        m_buildingToBuild = m_worker.builderTarget;

        // With no target Enter returns early, leaving the look aim unset; the null check in Update
        // then fails the task on the first frame.
        if (m_buildingToBuild == null)
        {
            return;
        }

        m_buildingToBuild.ResetBuilderInWay();
        m_buildingToBuild.SetBuilder(m_worker);
        m_buildingToBuild.StartBuildingProcess();

        baseAgent.animator.PlayAnim(AgentAnimationType.STAND, 0.0f, 1.0f, 0.25f);
        // Navigation rotation is turned off so that only Stand's look aim turns the worker; Exit
        // turns it back on.
        m_worker.navAI.enableRotation = false;

        m_worker.RemoveCondition(Conditions.WORKER_IDLE);

        m_useLookAim = true;
        m_lookAim = Vector3.Normalize(m_buildingToBuild.position - baseAgent.position);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_buildingToBuild == null || m_buildingToBuild.dead || m_buildingToBuild.HaveCondition(Conditions.BUIDLING_NEED_DISASSEMBLE))
        {
            // A worker with BUILDER_24_7 only drops its builder target and keeps its job; any
            // other worker resets its whole work.
            if(m_worker.HaveCondition(Conditions.BUILDER_24_7))
            {
                m_worker.ResetWorkerBuilderTarget();
            }
            else
            {
                m_worker.ResetWork();
            }

            return TaskStatus.FAILED;
        }

        base.Update(baseAgent);

        // m_animPlaying starts the hammer animation only once, and progress accrues only after the
        // worker has faced the building.
        if (m_lookAtTarget && !m_animPlaying)
        {
            
            m_worker.PlayAnimation(AgentAnimationType.MAN_HIT_HAMMER, 0.0f, 1.0f, 0.25f);
            m_animPlaying = true;
        }

        if (m_animPlaying)
        {
            m_buildingToBuild.UpdateBuildingProcess(Time.deltaTime, false);
        }

        if (m_buildingToBuild.isBuild)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        if (!agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
        {
            ResetBuilder();
        }

        if (m_buildingToBuild != null)
        {
            m_buildingToBuild.StopBuildingProcess();
        }

        m_worker.RemoveCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE);
        m_worker.navAI.enableRotation = true;
    }

    private void ResetBuilder()
    {
        if (m_buildingToBuild != null)
        {
            m_buildingToBuild.RemoveBuilder();
        }

        // The worker's target is cleared only if it still points to this building, so a target
        // that was reassigned in the meantime is left intact.
        if (m_buildingToBuild == m_worker.builderTarget)
        {
            m_worker.ResetBuilderTarget();
            m_worker.RemoveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING);
            m_worker.RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        }
    }
}
