/*
 * Places and runs a fishing house beside a lake. CanCollideWithThisCollider records the Lake found
 * on a touched collider, and CanBeBuildOnThisSurface then needs every water probe below the cell
 * height and every ground probe above it and level with the lake cell. Until built, each frame it
 * samples a ring of points, averages those below the lake surface and turns the house so its back
 * faces that average. Each fisher is given a free chair and stands just in front of it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishingHouse : BaseBuilding
{
    [Space(10)]
    [SerializeField] private GameObject m_fish;

    [Space(10)]
    [SerializeField] private List<Transform> m_pointsInWater = new List<Transform>();
    [SerializeField] private List<Transform> m_pointsOnGround = new List<Transform>();
    [SerializeField] private int m_pointsCount = 100;
    [SerializeField] private float m_checkWaterRadius = 1f;

    [Space(10)]
    [SerializeField] private List<GameObject> m_chairs = new List<GameObject>();

    /// <summary>
    /// One flag per probe, filled with true on enable and overwritten by each surface check.
    /// </summary>
    private List<bool> m_pointsInWaterCheck = new List<bool>();
    private List<bool> m_pointsOnGroundCheck = new List<bool>();
    private List<bool> m_pointsCheckWaterCheck = new List<bool>();
    private List<Vector3> m_pointsCheckWater = new List<Vector3>();
    private Dictionary<WorkerAgent, GameObject> m_fishmans = new Dictionary<WorkerAgent, GameObject>();
    private Lake m_lake;

    /// <summary>
    /// Average of the wet ring points, kept between frames and reset at the start of each
    /// CheckWater.
    /// </summary>
    Vector3 sum = Vector3.zero;

    protected override void OnDrawGizmosSelected()
    {

    }

    protected override void Update()
    {
        base.Update();
        CheckWater();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        m_pointsInWater.ForEach(x => m_pointsInWaterCheck.Add(true));
        m_pointsOnGround.ForEach(x => m_pointsOnGroundCheck.Add(true));
        m_fish.SetActive(false);
    }

    protected override void Built()
    {
        base.Built();
        m_fish.SetActive(true);
    }

    public override bool CanBeBuildOnThisSurface(MapCell cell)
    {
        // Fails when there are no probes or no lake was recorded.
        if (m_pointsInWaterCheck.Count == 0 || m_pointsOnGroundCheck.Count == 0)
        {
            return false;
        }
        if (m_lake == null)
        {
            return false;
        }

        float h;
        float amountOfAngleMaterial;

        // Probes are compared against the cell height minus 0.5: a cell at 10 needs water probes
        // below 9.5, and ground probes above 9.5 and within 0.1 of the lake cell height.
        amountOfAngleMaterial = 0.5f;

        bool isOK = true;
        float cellHeight = cell.height - amountOfAngleMaterial;

        for (int i = 0; i < m_pointsInWater.Count; i++)
        {
            h = Map.instance.terrain.SampleHeight(m_pointsInWater[i].position);
            m_pointsInWaterCheck[i] = (h < cellHeight);
            if (!m_pointsInWaterCheck[i])
                isOK = false;
        }

        for (int i = 0; i < m_pointsOnGround.Count; i++)
        {
            h = Map.instance.terrain.SampleHeight(m_pointsOnGround[i].position);
            m_pointsOnGroundCheck[i] = (h > cellHeight) && (Mathf.Abs(h - m_lake.cell.height) < 0.1f);
            if (!m_pointsOnGroundCheck[i])
                isOK = false;
        }

        return isOK;
    }

    public void AddFishman(WorkerAgent fishman)
    {
        // Each fisher gets the first chair not yet assigned; Dictionary.Add throws if the same
        // fisher is added twice, and null is stored when every chair is taken.
        m_fishmans.Add(fishman, GetFreeChair());
    }

    public Vector3 GetFishmanPosition(WorkerAgent fishman)
    {
        // The fisher's spot is 0.2 units in front of the assigned chair.
        return m_fishmans[fishman].transform.position + m_fishmans[fishman].transform.forward * 0.2f;
    }

    public Vector3 GetChairDirection(WorkerAgent fishman)
    {
        return m_fishmans[fishman].transform.forward;
    }

    public void RemoveFishman(WorkerAgent fishman)
    {
        m_fishmans.Remove(fishman);
    }

    private void CheckWater()
    {
        // Orientation is adjusted only while unbuilt and next to a recorded lake.
        if (isBuild)
            return;

        if (m_lake == null)
            return;

        CreateCheckWaterPoints();
        m_pointsCheckWaterCheck.Clear();

        for (int i = 0; i < m_pointsCheckWater.Count; i++)
        {
            float h = Map.instance.terrain.SampleHeight(m_pointsCheckWater[i]);
            m_pointsCheckWaterCheck.Add(h < m_lake.cell.height);
        }

        sum = Vector3.zero;
        int sumCount = 0;
        for (int i = 0; i < m_pointsCheckWater.Count; i++)
        {
            if (m_pointsCheckWaterCheck[i])
            {
                sum += m_pointsCheckWater[i];
                sumCount++;
            }
        }

        // Turns only when some but not all ring points are wet; LookAt faces the wet average, then
        // adding 180 degrees makes the back face the water.
        if (sumCount > 0 && sumCount < m_pointsCount)
        {
            sum /= sumCount;
            sum.y = transform.position.y;
            transform.LookAt(sum);
            Vector3 rot = transform.eulerAngles;
            rot.y += 180f;
            transform.eulerAngles = rot;
        }
    }

    private void CreateCheckWaterPoints()
    {
        // With the default 100 points the step is 3.6 degrees, spacing the points evenly on a
        // circle of m_checkWaterRadius.
        float step = 360f / m_pointsCount * Mathf.Deg2Rad;
        float alpha = 0;

        m_pointsCheckWater.Clear();

        for (int i = 0; i < m_pointsCount; i++)
        {
            Vector3 pos = transform.position + new Vector3(Mathf.Sin(alpha), 0, Mathf.Cos(alpha)) * m_checkWaterRadius;
            m_pointsCheckWater.Add(pos);
            alpha += step;
        }
    }

    private GameObject GetFreeChair()
    {
        foreach (GameObject chair in m_chairs)
        {
            if (!m_fishmans.ContainsValue(chair))
            {
                return chair;
            }
        }

        return null;
    }

    public override bool CanCollideWithThisCollider(Collider collider)
    {
        // Stores whatever Lake the collider's parents hold, null included, so the last collider
        // checked decides m_lake.
        m_lake = collider.GetComponentInParent<Lake>();
        if (m_lake != null)
        {
            return true;
        }

        return false;
    }
}
