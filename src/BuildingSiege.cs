/*
 * Makes a worker build a siege engine at its workshop place. Enter finds the place holding this
 * worker and aims the worker along that place's direction. Once Stand's update reports that the
 * worker is facing it, the hammer animation starts once and progress updates each frame until
 * siegeBuilded completes the task. The task fails as soon as the place is no longer inProgress,
 * and Exit always frees the place's worker.
 */
using UnityEngine;

public class BuildingSiege : Stand
{
    private WorkerAgent m_worker;
    private SiegeBuildPlace m_place;
    private bool m_animPlaying;

    public static BuildingSiege Instance()
    {
        return new BuildingSiege();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_worker = baseAgent as WorkerAgent;

        m_animPlaying = false;
        // The cast assumes the worker's workPlace is a SiegeWorkshop.
        m_place = ((SiegeWorkshop)(m_worker.workPlace)).GetPlaceWithWorker(m_worker);

        m_useLookAim = true;
        m_lookAim = m_place.placeDirection;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        base.Update(baseAgent);

        if (!m_place.inProgress)
        {
            return TaskStatus.FAILED;
        }

        if (m_lookAtTarget && !m_animPlaying)
        {
            m_worker.PlayAnimation(AgentAnimationType.MAN_HIT_HAMMER, 0.0f, 1.0f, 0.25f);
            m_animPlaying = true;
        }

        if (m_animPlaying)
        {
            m_place.UpdateBuildingProgress();
        }

        if (m_place.siegeBuilded)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        m_place.ResetWorker();
    }
}
