/*
 * Runs a lumberjack. Init closes the worker-assignment tutorial step if it is still open, adds
 * tree-moving and chopping schedules, makes the STAND schedule break off when a tree or warehouse
 * room appears, and gives the worker a wood cart. SelectNewSchedule picks by priority from agent
 * conditions. OnExit clears the lumberjack conditions, destroys the cart and frees the current
 * tree.
 */
using UnityEngine;
using UnityEngine.AI;

public class LumberjackAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        if(Game.TUTORIAL_ENABLED)
        {
            if(!TutorialAssignWorkers.COMPLETED)
            {
                TutorialAssignWorkers.COMPLETED = true;
                TutorialGUI.instance.HideDialogue();
            }
        }

        m_schedules.Add(_MoveToTree());
        m_schedules.Add(_ChoppingTree());

        base.Init(m_agent);

        BaseSchedule s;
        // STAND is looked up after base.Init. Its new interrupts let a standing lumberjack stop as
        // soon as it has a tree or can add resources to the warehouse.
        s = GetSchedule(ScheduleId.STAND);
        s.AddInterrupt(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE);
        s.AddInterrupt(Conditions.WORKER_CAN_ADD_RES_TO_WAREHOUSE);

        (m_agent as WorkerAgent).SetCartType(WorkerCartType.WOOD);
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            // Order: carrying resources first, then standing when there are no trees or the
            // warehouse cannot take more, then chopping when near a tree, else moving to a tree.
            // Example: a tree is near but WORKER_CAN_ADD_RES_TO_WAREHOUSE is missing, so STAND
            // wins over CHOPPING_TREE.
            if (m_agent.HaveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING))
            {
                SetSchedule(ScheduleId.WORKER_MOVE_TO_BUILDING);
            }
            else if (m_agent.HaveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_NO_TREES) || !m_agent.HaveCondition(Conditions.WORKER_CAN_ADD_RES_TO_WAREHOUSE))
            {
                SetSchedule(ScheduleId.STAND);  
            }
            else if (m_agent.HaveCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE))
            {
                SetSchedule(ScheduleId.CHOPPING_TREE);
            }
            else
            {
                SetSchedule(ScheduleId.MOVE_TO_TREE);
            }
        }
        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();

        m_agent.RemoveCondition(Conditions.LUMBERJACK);
        m_agent.RemoveCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE);
        m_agent.RemoveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_NO_TREES);
        m_agent.RemoveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE);
        m_agent.RemoveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING);
        WorkerAgent workerAgent = (m_agent as WorkerAgent);
        workerAgent.DestroyCart();

        // The held tree is marked free again only when there is one.
        if(workerAgent.currentTree != null)
        {
            workerAgent.currentTree.isFree = true;
        }
    }
    protected BaseSchedule _MoveToTree()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE_TO_TREE);
        schedule.AddTasks(MoveToTree.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;

    }
    protected BaseSchedule _ChoppingTree()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.CHOPPING_TREE);
        schedule.AddTasks(ChoppingTree.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
}
