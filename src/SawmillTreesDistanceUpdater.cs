/*
 * Defers a tree-distance refresh until the pathfinding graph has finished updating. Callers raise
 * a request, and on the first frame GraphUpdater reports all updates done, the event fires once
 * and the request clears. Several requests before then collapse into a single event. The most
 * recently enabled instance becomes the static instance.
 */
using UnityEngine;

public class SawmillTreesDistanceUpdater : MonoBehaviour
{
    public delegate void UpdateTreesDistancesInCapturedArea();

    public event UpdateTreesDistancesInCapturedArea onUpdateTreesDistancesInCapturedArea;

    private static SawmillTreesDistanceUpdater m_instance;
    public static SawmillTreesDistanceUpdater instance => m_instance;

    private bool m_updateWhenGraphUpdated;

    private void OnEnable()
    {
        m_instance = this;
    }

    public void UpdateWhenGraphUpdated()
    {
        m_updateWhenGraphUpdated = true;
    }

    private void Update()
    {
        if (m_updateWhenGraphUpdated && GraphUpdater.allUpdatesCompleted)
        {
            onUpdateTreesDistancesInCapturedArea?.Invoke();
            m_updateWhenGraphUpdated = false;
        }
    }
}
