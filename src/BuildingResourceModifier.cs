/*
 * Scales a building's resource rate with its staffed workers. Each time the building reports a
 * worker in place, the rate is recomputed as worker count times the per-worker amount, so 3
 * workers at 2 give 6 per minute. The modifier stays inactive while that rate is not positive.
 */
using UnityEngine;

public class BuildingResourceModifier : ResourceModifier
{
    [SerializeField]
    private float m_ammountPerWorker;

    protected BaseBuilding m_building;

    protected override void OnEnable()
    {
        base.OnEnable();

        m_building = GetComponent<BaseBuilding>();
        m_building.onWorkerInPlace += OnWorkerInPlace;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Pairs with the subscription in OnEnable, so a disabled component stops recomputing its
        // rate.
        m_building.onWorkerInPlace -= OnWorkerInPlace;
    }

    private void OnWorkerInPlace()
    {
        m_baseAmmountPerMinute = m_building.workersInPlace.Count * m_ammountPerWorker;
    }

    public override bool active
    {
        get
        {
            return m_baseAmmountPerMinute > 0f && base.active;
        }

        set
        {
            base.active = value;
        }
    }
}
