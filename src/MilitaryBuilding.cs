/*
 * Military building that takes paid recruit orders, turns them into unit instances at a spawn
 * point, and shows a movable gather point while selected. Unit data is looked up in m_unitPref by
 * matching each prefab's Agent type, so every type asked for needs a prefab there. AddUnitToQueue
 * charges the price and registers the building with WorkerManager; CreateUnit or
 * RemoveUnitFromQueue take entries out and unregister it once the queue is empty. The queue is
 * copied into MilitaryBuildingSave on save and appended back on load.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class MilitaryBuilding : BaseBuilding
{
    public delegate void UnitCreate(Agent agent);
    public event UnitCreate onUnitCreate;

    [SerializeField]
    private Vector3 m_squadSpawnPosition = Vector3.zero;

    [SerializeField, Space(10f)] 
    private List<GameObject> m_unitPref = new List<GameObject>();

    private MilitaryBuildingData m_data;
    private List<TrainingPlace> m_trainigPlaces = new List<TrainingPlace>();

    private bool m_searchingClosestAgent = false;

    [SerializeField]
    private GameObject m_gatherPoint;
    [SerializeField]
    private SimpleAudioEvent m_gatherPointChanged;

    //=================================================================================================

    public override void OnEnable()
    {
        base.OnEnable();
        // Each enable starts with a fresh, empty recruit queue.
        m_data = new MilitaryBuildingData();
        FindTrainigPlace();
        m_gatherPoint.SetActive(false);
    }

    public override void Place(MapCell cell)
    {
        base.Place(cell);
    }

    public PriceData GetUnitPrice(AgentType type)
    {
        // Takes the first prefab whose Agent matches the type; GetUnitLocalizationId, GetUnitStats
        // and GetRecruitCombatType search the same way.
        return m_unitPref.Find(x=> x.GetComponent<Agent>().agentType == type).GetComponent<PriceHolder>().price;
    }

    public string GetUnitLocalizationId(AgentType type)
    {
        return m_unitPref.Find(x => x.GetComponent<Agent>().agentType == type).GetComponent<BaseAgent>().localizationId;
    }

    public StatsInfoData GetUnitStats(AgentType type)
    {
        StatsInfoData stats = new StatsInfoData();
        Agent agent = m_unitPref.Find(x => x.GetComponent<Agent>().agentType == type).GetComponent<Agent>();
        stats.damageType = agent.baseDamageData.damageType;
        stats.damage = agent.baseDamageData.baseDamage;
        stats.armorType = agent.armorType;
        stats.health = agent.baseHealth;
        return stats;
    }

    public RecruitData AddUnitToQueue(AgentType type)
    {
        RecruitData recruitData = null;
        // The price is checked before anything changes, so an unaffordable order leaves the
        // building untouched and returns null.
        PriceData unitPrice = m_unitPref.Find(x => x.GetComponent<Agent>().agentType == type).GetComponent<Agent>().GetComponent<PriceHolder>().price;
        if (ResourceManager.instance.IsEnoughResources(unitPrice)) {
            AddWorkType(WorkType.RECRUT);
            WorkerManager.instance.AddBuildingToQueue(this, BuildingsQueueType.RECRUIT);
            ResourceManager.instance.Buy(unitPrice);

            recruitData = m_data.AddRecruitType(type);
        }

        return recruitData;
    }

    public void RemoveUnitFromQueue(AgentType agentType)
    {
        RecruitData removeData = m_data.GetRecrruitDataForRemoval(agentType);
        if (removeData != null) {
            Agent agentPrefab = m_unitPref.Find(x=> x.GetComponent<Agent>().agentType == removeData.type).GetComponent<Agent>();

            // A cancelled order is refunded at the full price, factor 1.
            ResourceManager.instance.ReturnPrice(agentPrefab.GetComponent<PriceHolder>().price, 1f);
            m_data.RemoveRecruit(removeData);
            // With an empty queue the recruit work is dropped, but the building leaves the worker
            // queue only at full health.
            if (recruitsInQueue == 0) {
                RemoveWorkType(WorkType.RECRUT);
                if (fullHealth) {
                    WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.RECRUIT);
                }
            }
            DataChanged();
        }
    }

    public void CreateUnit(RecruitData recruitData)
    {
        // The order is removed before spawning, so DataChanged and listeners already see the
        // shorter queue.
        m_data.RemoveRecruit(recruitData);
        if (recruitsInQueue == 0) {
            WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.RECRUIT);
        }
        GameObject obj = Instantiate(m_unitPref.Find(x => x.GetComponent<Agent>().agentType == recruitData.type));
        obj.transform.position = squadSpawnPosition;
        Agent agent = obj.GetComponent<Agent>();
        agent.SetInsideBuilding(this);
        // Creating the unit releases one reserved military place.
        ResourceManager.instance.RemoveReservedMilitaryPlace();

        Game.instance.UpdateStats();
        DataChanged();

        // Listeners get the agent after stats and data updates have run.
        onUnitCreate?.Invoke(agent);

        AnalyticsEvent.Custom("create_unit", new Dictionary<string, object>
        {
            { "type", recruitData.type.ToString() },
            { "game_difficulty", NewGameSettings.s_currentGameSettings.combatDifficulty.ToString() },
        });
    }

    private void FindTrainigPlace()
    {
        m_trainigPlaces = new List<TrainingPlace>(GetComponentsInChildren<TrainingPlace>());
    }

    public TrainingPlace GetTrainingPlace(CombatType type)
    {
        // Returns null when there is no free place of this type.
        List<TrainingPlace> trainingPlaces = m_trainigPlaces.FindAll(x => x.type == type && x.free);
        if (trainingPlaces.Count == 0)
            return null;
        // Picks uniformly among the free places; integer Random.Range excludes the upper bound.
        return trainingPlaces[Random.Range(0, trainingPlaces.Count)];
    }

    public RecruitData GetNextRecruitData()
    {
        return m_data.GetNextRecruitData();
    }

    public RecruitData GetRecruitData(int workerId)
    {
        return m_data.GetRecruitData(workerId);
    }

    public CombatType GetRecruitCombatType(AgentType type)
    {
        return m_unitPref.Find(x => x.GetComponent<Agent>().agentType == type).GetComponent<Agent>().combatType;
    }

    protected override void Die()
    {
        base.Die();
        // Clears every subscriber and removes the building from all WorkerManager queues.
        onUnitCreate = null;
        WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.ALL);
    }

    public void TrainMySquads(float expirience)
    {
    }

    //=================================================================================================

    public Vector3 squadSpawnPosition { get => transform.TransformPoint(m_squadSpawnPosition); }

    protected override void Built()
    {
        base.Built();
    }

    public bool HaveRecruitInQue(RecruitData recrutData)
    {
        return m_data.recruitQueue.Contains(recrutData);
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(squadSpawnPosition, 0.5f);
    }

    protected override void OnSelected()
    {
        base.OnSelected();
        m_gatherPoint.SetActive(true);

        // The gather point sits at the exit position, which is kept in building-local space.
        m_gatherPoint.transform.position = transform.TransformPoint(m_exitBuildingPosition);
    }

    protected override void OnDeselected()
    {
        base.OnDeselected();
        m_gatherPoint.SetActive(false);
    }

    public override void OnActionClick(Vector3 position)
    {
        base.OnActionClick(position);

        // The clicked world point is stored in local space, so the gather point follows the
        // building's transform.
        m_exitBuildingPosition = transform.InverseTransformPoint(position);
        m_gatherPoint.transform.position = position;
        m_gatherPointChanged.Play(m_audioSource);
    }

    public int GetUnitsCount(AgentType type)
    {
        return m_data.GetUnitsCount(type);
    }

    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);
        MilitaryBuildingSave mbSave = (MilitaryBuildingSave)save;
        // The save gets its own data object and list, holding the same queue entries.
        mbSave.m_data = new MilitaryBuildingData();
        mbSave.m_data.recruitQueue.AddRange(m_data.recruitQueue);
    }

    public override void Load(BuildingSave save)
    {
        MilitaryBuildingSave mbSave = (MilitaryBuildingSave)save;
        base.Load(save);
        // Saved entries are appended to the current queue, and a non-empty queue is registered for
        // recruit work again.
        m_data.recruitQueue.AddRange(mbSave.m_data.recruitQueue);
        if (m_data.recruitQueue.Count > 0) {
            AddWorkType(WorkType.RECRUT);
            WorkerManager.instance.AddBuildingToQueue(this, BuildingsQueueType.RECRUIT);
        }
    }

    public int recruitsInQueue { get => m_data.recruitQueue.Count; }
    public List<RecruitData> recruitsQueue { get => m_data.recruitQueue; }
    /// <summary>
    /// True while workers are fewer than maxWorkers and either a save is loading or the data asks
    /// for a recruit worker.
    /// </summary>
    public bool needRecruit { get => GetComponent<WorkingPlace>().GetWorkerCount() < maxWorkers && (Game.IN_SAVE_LOAD_GAME || m_data.needWorkerForRecruit); }
    public bool needWorkerForRecruit { get => Game.IN_SAVE_LOAD_GAME || m_data.needWorkerForRecruit; }
}
