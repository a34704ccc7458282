/*
 * Runs an animal farm: on placement it takes the animals of the cell's spawner, binds them to the
 * farm once built and unbinds them on death. The gate and animator of the cached FarmLevel drive
 * the doors, and that cache is refreshed after each level change. Random points inside the
 * animals' walk area come from rejection sampling: a rectangle around the polygon is sampled, and
 * a point is kept only if a ray-crossing test puts it inside the polygon. It also hands out free
 * eating places and plays a sound by animal type when selected.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Farm : BaseBuilding
{
    [SerializeField] private List<Transform> m_pathPoints = new List<Transform>();
    [SerializeField] private List<Transform> m_animalWalkAreaPoints = new List<Transform>();
    [SerializeField] private List<FarmEatPlace> m_eatPlaces = new List<FarmEatPlace>();
    [SerializeField] private Transform m_farmCenter;
    [Space(10)]
    [SerializeField] private SimpleAudioEvent m_sheepSound;
    [SerializeField] private SimpleAudioEvent m_cowSound;
    [SerializeField] private SimpleAudioEvent m_emptySound;
    private FarmLevel m_farmLevel;
    private Bounds m_insideAreaBounds;
    /// <summary>
    /// Set in Place from the cell's spawner; Built, Die, OnSelected and CheckIfAllAnimalsInsideFarm
    /// iterate it.
    /// </summary>
    private List<WildAnimal> m_animals;

    public override void OnEnable()
    {
        base.OnEnable();
        // Cast of the base level object; its animator stays off until Place turns it on.
        m_farmLevel = m_buildingLevel as FarmLevel;
        m_farmLevel.anim.enabled = false;
    }

    public override void Place(MapCell cell)
    {
        m_farmLevel.anim.enabled = true;

        m_animals = cell.animalSpawner.animals;
        base.Place(cell);
    }

    public override void LvlUp()
    {
        base.LvlUp();
        // Re-cached after the level change so the door methods use the current level object.
        m_farmLevel = m_buildingLevel as FarmLevel;
    }

    public override void ChangeLvl(GameObject nextLvl, bool spendResources = true)
    {
        base.ChangeLvl(nextLvl, spendResources);
        m_farmLevel = m_buildingLevel as FarmLevel;
    }

    private void OnDrawGizmos()
    {
        base.OnDrawGizmosSelected();

        Gizmos.color = Color.green;
        for (int i = 1; i < m_pathPoints.Count; i++)
        {
            Gizmos.DrawLine(m_pathPoints[i - 1].position, m_pathPoints[i].position);
        }

        if (m_animalWalkAreaPoints.Count > 2)
        {
            Gizmos.color = Color.red;

            for (int i = 0; i < m_animalWalkAreaPoints.Count; i++)
            {
                int a = i;
                // Wraps the last point back to the first to close the polygon: with 4 points the
                // edges are 0-1, 1-2, 2-3 and 3-0.
                int b = i < m_animalWalkAreaPoints.Count - 1 ? i + 1 : 0;
                Gizmos.DrawLine(m_animalWalkAreaPoints[a].position, m_animalWalkAreaPoints[b].position);
            }
        }

        // A zero x size means the bounds are not computed yet; the rectangle is drawn at height 4,
        // using the bounds' y as world z.
        if (m_insideAreaBounds.size.x != 0)
        {
            Vector3[] p = new Vector3[4];

            p[0] = new Vector3(m_insideAreaBounds.min.x, 4, m_insideAreaBounds.max.y);
            p[1] = new Vector3(m_insideAreaBounds.max.x, 4, m_insideAreaBounds.max.y);
            p[2] = new Vector3(m_insideAreaBounds.max.x, 4, m_insideAreaBounds.min.y);
            p[3] = new Vector3(m_insideAreaBounds.min.x, 4, m_insideAreaBounds.min.y);
            Gizmos.color = Color.black;
            Gizmos.DrawLine(p[0], p[1]);
            Gizmos.DrawLine(p[1], p[2]);
            Gizmos.DrawLine(p[2], p[3]);
            Gizmos.DrawLine(p[3], p[0]);
        }

        Gizmos.color = Color.white;
    }

    public Vector3 GetRandomPointInAroundFarm(Agent agent)
    {
        return nearBuildingPositionsManager
                            .GetRandomNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH, agent.mainGraphNode)
                            .position;
    }

    public Vector3 GetRandomPointInFarm()
    {
        if (m_insideAreaBounds.size.x == 0)
        {
            FindInsideAreaBounds();
        }

        int maxTryPointsCount = 20;

        // Up to 20 tries; a point inside the rectangle but outside the polygon is dropped, and if
        // all tries miss, the farm's own position is returned.
        for (int i = 0; i < maxTryPointsCount; i++)
        {
            Vector3 p = new Vector3(Random.Range(m_insideAreaBounds.min.x, m_insideAreaBounds.max.x), 0f, Random.Range(m_insideAreaBounds.min.y, m_insideAreaBounds.max.y));
            p.y = Map.instance.terrain.SampleHeight(p);

            if (IsPintInInsideArea(p))
                return p;
        }

        return transform.position;
    }

    public FarmEatPlace GetFreeEatPlace()
    {
        // Picks at random among places flagged free and returns null when none are free; the flag
        // is not changed here.
        List<FarmEatPlace> freeEatPlaces = m_eatPlaces.FindAll((x) => x.isFree);

        if (freeEatPlaces.Count != 0)
            return freeEatPlaces[Random.Range(0, freeEatPlaces.Count)];

        return null;
    }

    private bool IsPintInInsideArea(Vector3 point)
    {
        // Parity test: a 50-unit segment runs in +x from the point and each polygon edge it
        // crosses is counted; an odd count means inside, so 1 or 3 crossings is inside and 0 or 2
        // is not. A NaN x from the intersection helper counts as no crossing.
        Vector3[] checkLine = new Vector3[2] { point, point + Vector3.right * 50 };

        int intersectionsCount = 0;
        for (int i = 0; i < m_animalWalkAreaPoints.Count; i++)
        {
            int a = i;
            int b = i < m_animalWalkAreaPoints.Count - 1 ? i + 1 : 0;

            if (!float.IsNaN(HandyFunctions.LinesIntersectionOnlyInLine(
                            HandyFunctions.XYZtoXY(checkLine[0]),
                            HandyFunctions.XYZtoXY(checkLine[1]),
                            HandyFunctions.XYZtoXY(m_animalWalkAreaPoints[a].position),
                            HandyFunctions.XYZtoXY(m_animalWalkAreaPoints[b].position)
                            ).x))
            {
                intersectionsCount++;
            }
        }

        return intersectionsCount % 2 == 0 ? false : true;
    }

    private void FindInsideAreaBounds()
    {
        // The bounds keep world x in x and world z in y, as the loop below compares position.z
        // with min.y and max.y.
        Vector2 min = HandyFunctions.XYZtoXY(m_animalWalkAreaPoints[0].position);
        Vector2 max = HandyFunctions.XYZtoXY(m_animalWalkAreaPoints[0].position);

        // Outside play mode the loop is skipped, leaving min and max at the first point.
        if (Application.isPlaying)
        {
            for (int i = 1; i < m_animalWalkAreaPoints.Count; i++)
            {
                if (m_animalWalkAreaPoints[i].position.x < min.x)
                    min.x = m_animalWalkAreaPoints[i].position.x;

                if (m_animalWalkAreaPoints[i].position.z < min.y)
                    min.y = m_animalWalkAreaPoints[i].position.z;

                if (m_animalWalkAreaPoints[i].position.x > max.x)
                    max.x = m_animalWalkAreaPoints[i].position.x;

                if (m_animalWalkAreaPoints[i].position.z > max.y)
                    max.y = m_animalWalkAreaPoints[i].position.z;
            }
        }

        m_insideAreaBounds.min = min;
        m_insideAreaBounds.max = max;
    }

    protected override void Built()
    {
        // The gate is hidden before base.Built, so doorClosed reads false; afterwards every animal
        // is linked to this farm.
        m_farmLevel.gate.SetActive(false);

        base.Built();

        foreach (WildAnimal animal in m_animals)
        {
            ((Animal)animal).SetFarm(this);
        }
    }

    protected override void Die()
    {
        // Links are cleared before base.Die so animals no longer point at the dying farm.
        foreach (WildAnimal animal in m_animals)
            ((Animal)animal).SetFarm(null);

        base.Die();
    }

    protected override void OnSelected()
    {
        base.OnSelected();

        if (m_animals.Count > 0)
        {
            // The sound follows only the first animal's type; an empty list plays the empty sound.
            if (m_animals[0].animalType == AnimalType.SHEEP)
                m_sheepSound.Play(m_audioSource);
            else if (m_animals[0].animalType == AnimalType.COW)
                m_cowSound.Play(m_audioSource);
        }
        else
            m_emptySound.Play(m_audioSource);
    }

    public void CloseDoors()
    {
        m_farmLevel.anim.SetBool("open", false);
        m_farmLevel.gate.SetActive(true);
    }

    public void OpenDoors()
    {
        m_farmLevel.anim.SetBool("open", true);
        m_farmLevel.gate.SetActive(false);
    }

    public void CheckIfAllAnimalsInsideFarm()
    {
        // Closes only when every animal has ANIMAL_INSIDE_FARM; with no animals the doors close at
        // once.
        foreach (WildAnimal wA in m_animals)
        {
            if (!wA.HaveCondition(Conditions.ANIMAL_INSIDE_FARM))
            {
                return;
            }
        }
        CloseDoors();
    }

    public void OpenCloseDoor()
    {
        if (doorClosed)
            OpenDoors();
        else
            CloseDoors();
    }

    /// <summary>
    /// Door state is read from the gate object: an active gate means closed.
    /// </summary>
    public bool doorClosed { get { return m_farmLevel.gate.activeSelf; } }
    public Vector3 farmCenter { get { return m_farmCenter.position; } }
}
