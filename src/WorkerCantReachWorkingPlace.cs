/*
 * Collects every worker that has an assigned work place but lacks the can-reach condition, and
 * notifies with those workers as targets. Workers without a work place are skipped.
 */
using UnityEngine;

public class WorkerCantReachWorkingPlace : BaseNotificationChecker
{
    override protected bool Check()
    {
        foreach (WorkerAgent worker in WorkerManager.instance.workers)
        {
            if (worker.workPlace != null)
            {
                if(worker.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE) == false)
                {
                    m_notificationTargets.Add(worker.gameObject);
                }
            }
		}
        if (m_notificationTargets.Count > 0)
        {
            return true;
        }
        return false;
    }


}
