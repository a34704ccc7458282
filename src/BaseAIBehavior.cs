/*
 * Holds an agent's schedules and the one currently running, and provides the switching machinery
 * that subclasses drive from their overridden hooks. SetSchedule switches by id at most once until
 * ReseNewScheduleSet clears the flag. Update forwards each tick to the current schedule.
 * ExitCurrentShedule marks the current schedule interrupted and exits its task.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseAIBehavior {
    protected BaseAgent m_agent;
    protected List<BaseSchedule> m_schedules = new List<BaseSchedule>();
    protected BaseSchedule m_currentSchedule = null;

    /// <summary>
    /// Set by SetSchedule and cleared only by ReseNewScheduleSet. While true, further SetSchedule
    /// calls are rejected, and subclasses test it to learn whether an earlier step already chose.
    /// </summary>
    protected bool m_newScheduleSet = false;

    BaseSchedule m_dbgPrevSched = null;

    public virtual void Init(BaseAgent agent) {
        m_agent = agent;
    }

    public virtual void SelectNewScheduleFromMainInterruptions() {

    }

    public virtual void SelectNewSchedule() {

    } 

    public virtual void AfterScheduleSet() {

    } 

    public void Update() {
        if (m_currentSchedule != null) {
            m_currentSchedule.Update(m_agent);
        }
    } 

    public virtual void OnExit() {

    }

    public void SetSchedule(ScheduleId scheduleId) {
        if (m_newScheduleSet) {
            Debug.LogError("Schedule already set on this frame!: m_newScheduleSet == true");
            return;
        }

        for (int i = 0 ; i < m_schedules.Count;i++) {
            if (m_schedules[i].id == scheduleId) {
                m_dbgPrevSched = m_currentSchedule;

                // The outgoing schedule's running task is exited before the switch. If the
                // requested schedule is the current one, it is exited and then restarted from its
                // first task.
                m_currentSchedule?.ExitCurrentTask(m_agent);
                m_schedules[i].Reset();
                m_currentSchedule = m_schedules[i];
                // The new schedule is stepped immediately, so its first task gets Enter and one
                // Update inside this call rather than on the next tick.
                m_currentSchedule.Update(m_agent);
                m_newScheduleSet = true;
                return;
            }
        }
        // On an unknown id, the current schedule and the flag stay as they were.
        Debug.LogError("SCHEDULE NOT FOUND: " + scheduleId.ToString());
    }

    public BaseSchedule GetSchedule(ScheduleId id) {
        foreach (var el in m_schedules) {
            if (el.id == id) {
                return el;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes only the first schedule with this id and does nothing if none matches.
    /// </summary>
    public void RemoveSchedule(ScheduleId id) {
        for (int i = 0 ; i < m_schedules.Count;i++) {
            if (m_schedules[i].id == id) {
                m_schedules.RemoveAt(i);
                return;
            }
        }
    }

    public virtual void OnDrawGizmos() {
        m_currentSchedule?.OnDrawGizmos();
    }

    public virtual void OnDrawGizmosSelected() {
        m_currentSchedule?.OnDrawGizmosSelected();
    }

    /// <summary>
    /// SetInterrupted runs first so ExitCurrentTask calls the task's OnInterrupt before Exit.
    /// Overrides such as AnimalEatInFarm also do their own release here.
    /// </summary>
    public void ExitCurrentShedule(BaseAgent baseAgent) {
        if (m_currentSchedule != null) {
            m_currentSchedule.SetInterrupted(baseAgent);
            m_currentSchedule.ExitCurrentTask(m_agent);
        }
    }

    public void ReseNewScheduleSet() {
        m_newScheduleSet = false;
    }

    /// <summary>
    /// Drops the reference without exiting the running task.
    /// </summary>
    public void ResetCurrentSchedule() {
        m_currentSchedule = null;
    }

    public bool newScheduleSet { get { return m_newScheduleSet; } }
    public BaseSchedule currentSchedule { get { return m_currentSchedule;} }
}
