using UnityEngine;
using UnityEngine.AI;

public class NavMeshAgentDestinationChanger : MonoBehaviour
{
    public Transform m_target;
    public NavMeshAgent m_agent;
    // Start is called before the first frame update
    void Start()
    {
        // Unparented so moving the agent does not drag its own target along.
        m_target.parent = null;
    }

    // Update is called once per frame
    void Update()
    {

        // Re-sent every frame, so the target can move freely.
        m_agent.destination = m_target.position;
    }
}
