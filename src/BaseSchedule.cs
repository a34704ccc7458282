/*
 * Runs an ordered list of tasks for an agent, one at a time, and keeps the set of conditions that
 * may interrupt it. Update enters the current task on first use and steps it. On COMPLETED it
 * exits that task and enters the next, until the list is exhausted. On FAILED it stops the
 * schedule. A finished schedule does nothing until Reset is called, which SetSchedule does before
 * reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseSchedule {
    List<BaseTask> m_tasks = new List<BaseTask>();
    /// <summary>
    /// Used as a set: values are always true and only the keys are checked.
    /// </summary>
    Dictionary<Condition, bool> m_interups = new Dictionary<Condition, bool>();

    protected bool m_completed = false;
    protected bool m_failed = false;

    protected ScheduleId m_id;

    /// <summary>
    /// Equals m_tasks.Count once every task has completed.
    /// </summary>
    protected int m_currentTaskIndex = 0;

    protected bool m_firstTaskEntered = false;

    protected bool m_interrupted = false;

    public ScheduleId id { get { return m_id; } }
    public bool completed { get { return m_completed; } }
    public bool failed { get { return m_failed; } }

    /// <summary>
    /// Every schedule except DEAD can be interrupted by the DEAD condition.
    /// </summary>
    public void Init(ScheduleId id) {
        m_id = id;
        if (id != ScheduleId.DEAD) {
            AddInterrupt(Conditions.DEAD);
        }
    }

    /// <summary>
    /// Needs at least one task, or m_tasks[0] throws. Example with tasks [Pick, Move]: the first
    /// call enters and steps Pick. When Pick reports COMPLETED it is exited, the index becomes 1
    /// and Move is entered, but Move is first stepped on the next call. When Move completes, the
    /// index reaches 2, which equals Count, so the schedule is done. Any other status changes
    /// nothing.
    /// </summary>
    public void Update(BaseAgent agent) {
        if (m_completed || m_failed) {
            return;
        }

        var task = m_tasks[m_currentTaskIndex];

        if (!m_firstTaskEntered) {
            m_firstTaskEntered = true;
            task.Enter(agent);
        }
        var status = task.Update(agent);

        if (status == TaskStatus.COMPLETED) {
            task.OnCompleted(agent);
            task.Exit(agent);

            m_currentTaskIndex++;

            if (m_currentTaskIndex == m_tasks.Count) {
                m_completed = true;
                return;
            }

            m_tasks[m_currentTaskIndex].Enter(agent);

        } else if (status == TaskStatus.FAILED) {
            task.OnFailed(agent);
            task.Exit(agent);

            m_failed = true;
            return;
        }

    }

    /// <summary>
    /// Does nothing once completed, since the index is past the end. OnInterrupt runs only after
    /// SetInterrupted.
    /// </summary>
    public void ExitCurrentTask(BaseAgent agent) {
        if (!completed) {
            if (m_interrupted) {
                m_tasks[m_currentTaskIndex].OnInterrupt(agent) ;
            }
            // A failed task was already exited in Update, so Exit is skipped to avoid calling it
            // twice.
            if (!m_failed) {
                m_tasks[m_currentTaskIndex].Exit(agent);
            }
        }
    }

    public virtual void CurrentTaskInterruptExit() {
        
    }

    /// <summary>
    /// Adding a condition already present is ignored.
    /// </summary>
    public void AddInterrupt(Condition condition) {
        if (!m_interups.ContainsKey(condition)) {
            m_interups.Add(condition, true);
        }
    }

    public void AddInterrupts(params Condition[] list) {
        for (int i = 0 ; i < list.Length;i++) {
            AddInterrupt(list[i]);    
        }
    }

    /// <summary>
    /// Returns null once every task has completed.
    /// </summary>
    public BaseTask GetCurrentTask() {
        BaseTask task = null;
        if (m_currentTaskIndex < m_tasks.Count) {
            task = m_tasks[m_currentTaskIndex];
        }
        return task;
    } 

    /// <summary>
    /// True if any condition marked true in the given map is one of this schedule's interrupts. An
    /// empty map gives false.
    /// </summary>
    public bool Interups(Dictionary<Condition, bool> interups) {
        foreach (var el in interups) {
            if (el.Value == true) {
                if (m_interups.ContainsKey(el.Key)) {
                    return true;
                }
            }
        }
        return false;
    }

    public void AddTask(BaseTask task) {
        m_tasks.Add(task);
    }

    public void AddTasks(params BaseTask[] list) {
        for (int i = 0 ; i < list.Length;i++) {
            m_tasks.Add(list[i]);
        }
    }

    /// <summary>
    /// Matches exact runtime types only, so subclasses of the given task's type are kept.
    /// </summary>
    public void RemoveTaskType(BaseTask task) {
        var type = task.GetType();
        for (int i = 0 ; i < m_tasks.Count;i++) {
            if (m_tasks[i].GetType() == type) {
                m_tasks.RemoveAt(i);
                // Steps back because RemoveAt shifts the next task into index i, which must be
                // checked too.
                i--;
            }
        }
    }

    /// <summary>
    /// Only run state is cleared. Tasks and interrupts stay as configured.
    /// </summary>
    public void Reset() {
        m_currentTaskIndex = 0;
        m_completed = false;
        m_failed = false;
        m_firstTaskEntered = false;
        m_interrupted = false;
    }

    /// <summary>
    /// Overrides should call the base so m_interrupted is still set before ExitCurrentTask.
    /// </summary>
    public virtual void SetInterrupted(BaseAgent baseAgent) {
        m_interrupted = true;
    }

    /// <summary>
    /// The completed check keeps m_currentTaskIndex inside the list.
    /// </summary>
    public void OnDrawGizmos() {
        if (!completed) {
            m_tasks[m_currentTaskIndex].OnDrawGizmos();
        }
    }

    public void OnDrawGizmosSelected() {
        if (!completed) {
            m_tasks[m_currentTaskIndex].OnDrawGizmosSelected();
        }
    }

    public bool interrupted { get { return m_interrupted; } }
}
