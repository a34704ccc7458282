/*
 * Windmill that boosts the wheat farms in its cell and spins its rotor while staffed. Each worker
 * in place adds m_wheatBonusPercent to every wheat farm's resource bonus. The bonus is reapplied
 * whenever workers change, and to farms built later through the cell event subscribed in Place and
 * removed in Die. Update eases rotor speed and rotation sound up or down depending on whether
 * anyone is working.
 */
using Drawing;
using Pathfinding;
using UnityEngine;

public class Windmill : BaseBuilding
{
    [Space(10)]
    [SerializeField]
    private float m_wheatBonusPercent = 0.2f;

    [SerializeField]
    private float m_rotationSpeed = 10;

    [SerializeField]
    private AudioSource m_rotationAudioSource = null;

    [SerializeField]
    private float m_rotationMaxVolume = 0.7f;

    private bool m_rotate;
    private float m_currentRotorSpeed;

    private WindmillLevel m_windmillLevel;

    public override void OnEnable()
    {
        base.OnEnable();

        // The level object is cast here and again after each level change because Update reads the
        // rotor from it.
        m_windmillLevel = m_buildingLevel as WindmillLevel;
    }

    public override void Place(MapCell cell)
    {
        base.Place(cell);
        m_cell.onAliveBuildingAdded += BuildingAdded;
    }

    protected override void Die()
    {
        base.Die();
        m_cell.onAliveBuildingAdded -= BuildingAdded;
    }

    private void BuildingAdded(BaseBuilding building)
    {
        if(building.type == BuildingType.FARM_WHEAT)
            SetBonusToFarm(building);
    }

    public override void ChangeLvl(GameObject nextLvl, bool spendResources)
    {
        base.ChangeLvl(nextLvl, spendResources);
        m_windmillLevel = m_buildingLevel as WindmillLevel;
    }

    public override bool SpecialBuildCheck()
    {
        // Allowed only in a cell that has a wheat farm and no windmill yet.
        return SelectionManager.instance.selectedCell.HaveBuilding(BuildingType.FARM_WHEAT) && !SelectionManager.instance.selectedCell.HaveBuilding(BuildingType.WINDMILL);
    }

    public override void SetWorkerInPlace(WorkerAgent worker, bool inPlace)
    {
        base.SetWorkerInPlace(worker, inPlace);

        foreach (BaseBuilding farm in cell.GetBuildings(BuildingType.FARM_WHEAT))
        {
            SetBonusToFarm(farm);
        }
        Game.instance.UpdateStats();

        // Sound starts at zero volume so that Update fades it in from silence.
        m_rotate = m_workersInPlace.Count > 0;
        if (m_rotate && !m_rotationAudioSource.isPlaying)
        {
            m_rotationAudioSource.Play();
            m_rotationAudioSource.volume = 0;
        }
    }

    private void SetBonusToFarm(BaseBuilding farm)
    {
        // The bonus scales with workers; e.g. 0.2 with 2 workers in place gives 0.4, and 0 when
        // nobody is in place.
        farm.GetComponent<BuildingResourceModifier>().bonus = m_wheatBonusPercent * m_workersInPlace.Count;
    }

    protected override void Update()
    {
        base.Update();
        if (builded && alive)
        {
            
            if (m_rotate)
            {
                // Speed changes by 5 units per second and is clamped; e.g. from 0 it reaches the
                // default 10 after 2 seconds.
                m_currentRotorSpeed += Time.deltaTime * 5;
                if (m_currentRotorSpeed > m_rotationSpeed)
                {
                    m_currentRotorSpeed = m_rotationSpeed;
                }

                // Volume fades by 1 per second toward the cap, so reaching 0.7 takes about 0.7
                // seconds.
                if (m_rotationAudioSource.volume < m_rotationMaxVolume) m_rotationAudioSource.volume += Time.deltaTime;
                if (m_rotationAudioSource.volume > m_rotationMaxVolume) m_rotationAudioSource.volume = m_rotationMaxVolume;
            }
            else
            {
                m_currentRotorSpeed -= Time.deltaTime * 5;
                if (m_currentRotorSpeed < 0)
                {
                    m_currentRotorSpeed = 0;
                }


                if (m_rotationAudioSource.volume > 0) m_rotationAudioSource.volume -= Time.deltaTime;
                if (m_rotationAudioSource.volume == 0 && m_rotationAudioSource.isPlaying) m_rotationAudioSource.Stop();
            }



            // Adds speed × deltaTime × 60 degrees around local z; e.g. speed 10 at 60 fps turns 10
            // degrees per frame, or 600 per second.
            m_windmillLevel.rotor.transform.localEulerAngles = new Vector3(0, 0, m_windmillLevel.rotor.transform.localEulerAngles.z + (m_currentRotorSpeed * Time.deltaTime * 60));
        }
    }

    public float wheatBonus { get { return m_wheatBonusPercent; } }
}
