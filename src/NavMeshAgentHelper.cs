/*
 * Holds the NavMeshAgent on this object still by setting its speed to zero at start.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshAgentHelper : MonoBehaviour
{
    public BaseBuilding building;

    void Start()
    {
         GetComponent<NavMeshAgent>().speed = 0;
    }

    void Update()
    {
    }
}
