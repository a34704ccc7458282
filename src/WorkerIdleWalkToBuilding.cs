/*
 * A Unity component whose Start and Update have empty bodies, so it runs no logic.
 */
using UnityEngine;

public class WorkerIdleWalkToBuilding : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
