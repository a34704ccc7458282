/*
 * Defines the hooks every task overrides: Enter, a per-tick Update that returns a TaskStatus,
 * Exit, outcome callbacks and gizmo drawing. The defaults do nothing, and Update reports COMPLETED
 * at once.
 */
using UnityEngine;

public class BaseTask
{
    public virtual void Enter(BaseAgent baseAgent) { }
    public virtual TaskStatus Update(BaseAgent baseAgent) { return TaskStatus.COMPLETED; }
    public virtual void Exit(BaseAgent baseAgent) { }

    public virtual void OnInterrupt(BaseAgent baseAgent) {}

    public virtual void OnCompleted(BaseAgent baseAgent) { }
    public virtual void OnFailed(BaseAgent baseAgent) { }

    public virtual void OnDrawGizmos() { }
    public virtual void OnDrawGizmosSelected() { }
}
