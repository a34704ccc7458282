/*
 * Hands an agent to physics while it is pushed back. Enter lifts it, adds a rigid body with the
 * push force and stops navigation from moving or turning it. Update completes once the agent is on
 * the ground. Exit gives control back to navigation, stops the agent, removes the body and clears
 * PUSHED_BACK.
 */
using UnityEngine;
using Pathfinding.RVO;

public class InPhysicsSimulation: BaseTask
{
    public static InPhysicsSimulation Instance()
    {
        return new InPhysicsSimulation();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        ht.position += Vector3.up * 0.25f;

        ht.CreateRigidBody();
        ht.rigidBody.AddForce(ht.pushBackForce);

        if (ht.animator)
            ht.animator.PlayAnim(AgentAnimationType.COMBAT_STAND);

        // These stay off while the rigid body moves the agent, and Exit restores them.
        ht.navAI.updatePosition = false;
        ht.navAI.updateRotation = false;

    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        if (ht.OnTheGround())
        {
            return TaskStatus.COMPLETED;
        }
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;

        ht.navAI.updatePosition = true;
        ht.navAI.updateRotation = true;
        ht.StopInPosition();
        ht.DestroyRigidBody();
        ht.RemoveCondition(Conditions.PUSHED_BACK);
    }
}
