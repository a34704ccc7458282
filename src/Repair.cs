/*
 * Keeps a worker repairing its builder target. Enter registers the worker as the building's
 * builder and turns off path rotation, so the inherited look aim can turn it towards the building.
 * Update repairs only once the hammer animation has started and completes at full health. Exit
 * unregisters the builder and, when no repair is left, takes the building off the repair queue and
 * clears the worker's target.
 */
using UnityEngine;

public class Repair : Stand
{
    WorkerAgent m_worker;
    BaseBuilding m_buildingToBuild;
    bool m_animPlaying;

    public static Repair Instance()
    {
        return new Repair();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_animPlaying = false;
        m_worker = baseAgent as WorkerAgent;
        m_buildingToBuild = m_worker.builderTarget;

        // With no target, Enter sets nothing up, and the first Update fails and resets the worker.
        if (m_buildingToBuild == null)
            return;

        m_buildingToBuild.ResetBuilderInWay();
        m_buildingToBuild.SetBuilder(m_worker);

        baseAgent.animator.PlayAnim(AgentAnimationType.STAND, 0f, 1f, 0.25f);
        m_worker.navAI.enableRotation = false;
        m_worker.RemoveCondition(Conditions.WORKER_IDLE);
        m_useLookAim = true;
        m_lookAim = Vector3.Normalize(m_buildingToBuild.position - baseAgent.position);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // A vanished, dead or to-be-disassembled building ends the task. BUILDER_24_7 workers lose
        // only this target, while other workers lose their whole job.
        if (m_buildingToBuild == null || m_buildingToBuild.dead || m_buildingToBuild.HaveCondition(Conditions.BUIDLING_NEED_DISASSEMBLE))
        {
            if (m_worker.HaveCondition(Conditions.BUILDER_24_7))
                m_worker.ResetWorkerBuilderTarget();
            else
                m_worker.ResetWork();

            return TaskStatus.FAILED;
        }

        base.Update(baseAgent);

        if (m_lookAtTarget && !m_animPlaying)
        {
            m_worker.PlayAnimation(AgentAnimationType.MAN_HIT_HAMMER, 0f, 1f, 0.25f);
            m_animPlaying = true;
        }

        // Progress follows frame time and starts only after the hammer animation has begun, so
        // turning to face the building adds no repair.
        if (m_animPlaying)
            m_buildingToBuild.Repair(Time.deltaTime);

        if (m_buildingToBuild.fullHealth)
            return TaskStatus.COMPLETED;

        return TaskStatus.NOT_COMPLETED;
    }

    public override void OnInterrupt(BaseAgent baseAgent)
    {
        base.OnInterrupt(baseAgent);

        m_worker.navAI.enableRotation = true;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        if (m_buildingToBuild != null)
        {
            m_buildingToBuild.RemoveBuilder();
            m_buildingToBuild.StopBuildingProcess();
        }

        if ((m_buildingToBuild) != null && !m_buildingToBuild.needRepair)
        {
            MilitaryBuilding militaryBuilding = m_buildingToBuild as MilitaryBuilding;

            // A military building with recruits still queued stays in the repair queue.
            if (militaryBuilding == null || militaryBuilding.recruitsInQueue == 0)
                WorkerManager.instance.RemoveBuildingFromQueue(m_buildingToBuild, BuildingsQueueType.REPAIR);

            m_buildingToBuild.RemoveWorkType(BaseBuilding.WorkType.REPAIR);
            m_buildingToBuild.RemoveWorkType(BaseBuilding.WorkType.REPAIR_ALL_WORKERS);
        }


        // The worker's target is reset only if it is still this building, so a target reassigned
        // in the meantime is kept.
        if (m_buildingToBuild == m_worker.builderTarget)
        {
            m_worker.ResetBuilderTarget();
            m_worker.RemoveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR);
            m_worker.RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        }

        m_worker.RemoveCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE);
        m_worker.navAI.enableRotation = true;
    }
}
