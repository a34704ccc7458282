/*
 * Walks a worker to its target building. It fails early when the target or work place is gone or
 * can't be reached. On arrival it marks the worker as near the building, places it in its work
 * place and delivers any carried resource. Guild builders on a 24/7 schedule get their own flags:
 * Enter adds GUILD_BUILDER_GO_TO_WORKING_PLACE, and arrival swaps it for
 * GUILD_BUILDER_NEAR_WORKING_PLACE.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class MoveToBuilding : WorkerMove
{
    private WorkerAgent m_worker;

    private bool m_withCart = false;

    public static MoveToBuilding Instance()
    {
        return new MoveToBuilding();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);
        m_worker = (WorkerAgent)agent;
        m_worker.MoveToTargetBuilding();
        // Only a 24/7 builder with a building or repair job gets the flag that Update checks on
        // arrival.
        if (m_worker.HaveCondition(Conditions.BUILDER_24_7) && (m_worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) || m_worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR)))
        {
            m_worker.AddCondition(Conditions.GUILD_BUILDER_GO_TO_WORKING_PLACE);
        }
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if (m_worker.HaveCondition(Conditions.BUILDER_24_7) && m_worker.HaveCondition(Conditions.WORKER_CLOTHES_CHANGED))
        {
            // && binds before ||, so losing WORKER_CAN_REACH_WORK_PLACE fails on its own, while a
            // dead or null target fails only when a building or repair job is held; in both cases
            // both builder targets are reset.
            if ((m_worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) || m_worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR)) && m_worker.IsTargetBuidlingDeadOrNull() || !m_worker.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
            {
                m_worker.ResetWorkerBuilderTarget();
                m_worker.ResetBuilderTarget();
                return TaskStatus.FAILED;
            }
        }
        else if (m_worker.IsTargetBuidlingDeadOrNull() && m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }  
        // For a worker whose clothes have not changed, an unreachable work place also drops the
        // job and, when the notification GUI exists, reports the worker; in every case the task
        // fails here before any movement step.
        if (!m_worker.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
        {
            if (!m_worker.HaveCondition(Conditions.WORKER_CLOTHES_CHANGED))
            {
                m_worker.ResetWork();
                if (NotificationsGUI.instance != null)
                    NotificationsGUI.instance.AddTargetsToNotification(NotificationType.WORKER_CANT_REACH_WORK_PLACE, new List<GameObject>() { m_worker.gameObject });
            }
            return TaskStatus.FAILED;
        }

        TaskStatus taskStatus = base.Update(agent);
        if (taskStatus == TaskStatus.COMPLETED)
        {
            if (agent.HaveCondition(Conditions.BUILDER_24_7) && agent.HaveCondition(Conditions.GUILD_BUILDER_GO_TO_WORKING_PLACE))
            {
                agent.AddCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE);
                agent.RemoveCondition(Conditions.GUILD_BUILDER_GO_TO_WORKING_PLACE);
            }
            else
            {
                agent.AddCondition(Conditions.WORKER_NEAR_BUILDING);
            }

            if (m_worker.workPlace != null)
            {
                m_worker.workPlace.SetWorkerInPlace(m_worker, true);
            }

            if (m_worker.HaveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING))
            {
                m_worker.PutResourceToBuilding();
                // A delivery to a sawmill also adds GameSettings.TREE_PER_1_CART wood to the
                // shared resources.
                if (m_worker.workPlace && m_worker.workPlace.type == BuildingType.SAWMILL)
                {
                    ResourceManager.instance.ChangeResource(ResourceType.WOOD, GameSettings.TREE_PER_1_CART, true);
                }
            }
            else if (agent.HaveCondition(Conditions.HUNTER_WITH_MEAT))
            {
                m_worker.BecomeHunter();
                m_worker.RemoveCondition((Conditions.HUNTER_WITH_MEAT));
            }


        }
        return taskStatus;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);
        m_worker.SetMoveSpeedMultiplier(1);
        m_worker.RemoveCondition(Conditions.WORKER_MOVE_WHILE_WORKING);
    }
}
