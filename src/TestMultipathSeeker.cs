/*
 * Requests a single multi-target path from this object to every listed target through the Seeker,
 * and logs how long it took for the result to arrive.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class TestMultipathSeeker : MonoBehaviour
{
    [SerializeField] private List<Transform> m_targets = new List<Transform>();
    private Seeker m_seeker;
    private float m_searchTime;
    /// <summary>
    /// Passed as StartMultiTargetPath's pathsForAll flag: true asks for paths to every target,
    /// false only to the closest one.
    /// </summary>
    [SerializeField] private bool m_pathToAll = true;

    private void OnEnable()
    {
        m_seeker = GetComponent<Seeker>();
    }

    public void SearchMultipath()
    {
        Vector3[] targetsPositions = new Vector3[m_targets.Count];
        for (int i = 0; i < m_targets.Count; i++)
        {
            targetsPositions[i] = m_targets[i].position;
        }

        // Any pending request is cancelled first, so only the latest search reports back.
        m_seeker.CancelCurrentPathRequest();
        m_seeker.StartMultiTargetPath(transform.position, targetsPositions, m_pathToAll, OnPathFound, 1);
        m_searchTime = Time.time;
    }

    private void OnPathFound(Path path)
    {
        // Time.time is fixed for the whole frame, so this counts elapsed frame time. A path
        // finished within the same frame logs 0 ms.
        Debug.Log("SearchTime: " + ((Time.time - m_searchTime) * 1000.0f).ToString() + " ms");
    }
}
