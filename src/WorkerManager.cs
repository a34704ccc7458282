/*
 * Owns the list of every worker, reached through the static instance set in OnEnable, and creates
 * workers and carts from prefabs. Each frame it passes the worker list to the recruit, build and
 * repair queues found among its children through UpdateQueue. Creating or removing a worker raises
 * onWorkerCountChanged. The free-worker queries filter the list on the WORKER_IDLE and WORKER
 * conditions, optionally also by path reachability, while the screen-rectangle query filters by
 * screen position and current work.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class WorkerManager : MonoBehaviour
{
    private static WorkerManager m_instance;

    [SerializeField]
    private int m_startWorkerCount = 1;
    [SerializeField]
    private GameObject m_workerPref;
    [SerializeField]
    private GameObject m_workerCartPref;

    private List<WorkerAgent> m_workers = new List<WorkerAgent>();
    private List<BaseBuilding> m_buildingQueue = new List<BaseBuilding>();
    private BaseBuilding m_buildingThatSearchingWorker;
    private float m_checkBuildingQueueTime = 0.2f;
    private float m_currentCheckBuildingQueueTime;
    private List<WorkerAgent> m_freeWorkers = new List<WorkerAgent>();
    private List<Vector3> m_workersPosNearBonfire = new List<Vector3>();
    private List<BuildingsQueue> m_buildingsQueues = new List<BuildingsQueue>();

    public delegate void OnWorkerCountChanged();
    public event OnWorkerCountChanged onWorkerCountChanged;

    private void OnEnable()
    {
        m_instance = this;
    }

    void Start ()
    {
        AstarPath.OnLatePostScan += OnPostScan;

        // Queue order is recruit, build, repair, and UpdateBuildingQueue polls them in that order
        // every frame.
        m_buildingsQueues.Add(GetComponentInChildren<BuildingsRecruitQueue>());
        m_buildingsQueues.Add(GetComponentInChildren<BuildingsBuildQueue>());
        m_buildingsQueues.Add(GetComponentInChildren<BuildingsRepairQueue>());
    }

    void Update ()
    {
        UpdateBuildingQueue();
	}

    public WorkerAgent CreateWorker(Vector3 position)
    {
        GameObject obj = Instantiate(m_workerPref);
        WorkerAgent worker = obj.GetComponent<WorkerAgent>();
        worker.position = position;
        // workerCount, canAddNewWorker and every query read this list, so a created worker counts
        // until RemoveWorker drops it.
        m_workers.Add(worker);

        if (onWorkerCountChanged != null)
        {
            onWorkerCountChanged();
        }

        return worker;
    }

    public void RemoveWorker(WorkerAgent worker)
    {
        m_workers.Remove(worker);
        if (onWorkerCountChanged != null)
        {
            onWorkerCountChanged();
        }
    }

    public void AddBuildingToQueue(BaseBuilding building, BuildingsQueueType queueType)
    {
        // queueType must match one of the three child queues, since Find returns null otherwise.
        // ALL is handled only by RemoveBuildingFromQueue.
        BuildingsQueue q = m_buildingsQueues.Find(x => x.type == queueType);
        q.AddBuilding(building);
    }

    public void RemoveBuildingFromQueue(BaseBuilding building, BuildingsQueueType queueType)
    {
        if (queueType == BuildingsQueueType.ALL)
        {
            m_buildingsQueues.ForEach(x => x.RemoveBuilding(building));
        }
        else
        {
            BuildingsQueue q = m_buildingsQueues.Find(x => x.type == queueType);
            q.RemoveBuilding(building);
        }
    }

    private void UpdateBuildingQueue()
    {
        m_buildingsQueues.ForEach(x => x.UpdateQueue(m_workers));
    }

    private void OnPostScan(AstarPath script)
    {
        // Unsubscribes on the first late post-scan, so the handler never runs again after that.
        AstarPath.OnLatePostScan -= OnPostScan;
    }

    public void GoToHome()
    {
        m_workers.ForEach(x => x.AddCondition(Conditions.GO_HOME));
    }

    public void ReturnToWork()
    {
        m_workers.ForEach(x => x.AddCondition(Conditions.RETURN_TO_WORK));
    }

    public void CreateStartWorkers()
    {
        for(int i = 0; i < m_startWorkerCount; i++)
        {
            // The random point from GetRandomPoint is added to the cell's position. The height is
            // then sampled from the terrain so the worker starts on the ground.
            Vector3 startCellCenter = Map.instance.startCell.GetRandomPoint(false, MapCell.CellAreaType.INSIDE_ROUNDED) + Map.instance.startCell.transform.position;
            startCellCenter.y = Map.instance.terrain.SampleHeight(startCellCenter);
            CreateWorker(startCellCenter);
        }
    }

    public List<WorkerAgent> GetAgentsInScreenRect(Rect screenRect, Condition workType = null)
    {
        List<WorkerAgent> agents = new List<WorkerAgent>();
        Vector2 scrPoint;
        for (int i = 0; i < m_workers.Count; i++)
        {
            scrPoint = MyCamera.instance.camera.WorldToScreenPoint(m_workers[i].position);
            // Projects each worker to screen space and keeps the living ones inside the rectangle.
            // A non-null workType also requires currentWork to equal that Condition.
            if(screenRect.Contains(scrPoint) && !m_workers[i].dead)
            {
                if (workType == null || m_workers[i].currentWork == workType)
                {
                    agents.Add(m_workers[i]);
                }
            }
        }
        return agents;
    }

    public List<WorkerAgent> GetFreeWorkers()
    {
        List<WorkerAgent> freeWorkers = new List<WorkerAgent>();
        foreach (var w in m_workers)
        {
            if (w.HaveConditions(Conditions.WORKER_IDLE, Conditions.WORKER))
            {
                freeWorkers.Add(w);
            }
        }
        return freeWorkers;
    }

    public WorkerAgent GetRandomFreeWorker()
    {
        List<WorkerAgent> freeWorkers = GetFreeWorkers();
        // Needs at least one free worker: with none, Random.Range(0, 0) returns 0 and indexing the
        // empty list throws.
        return freeWorkers[Random.Range(0, freeWorkers.Count)];
    }

    public WorkerAgent GetRandomFreeWorker(Vector3 reacheblePosition)
    {
        GraphNode pathGraphNode = AstarPath.active.GetNearest(reacheblePosition, Consts.DEFAULT_NN).node;
        List<WorkerAgent> freeWorkers = GetFreeWorkers();
        for(int i = 0; i < freeWorkers.Count; i++)
        {
            WorkerAgent a = freeWorkers[i];
            // Drops each free worker whose units graph node cannot reach the node nearest the
            // target. i steps back after every removal so the element shifted into slot i is still
            // checked. Returns null when none remain.
            if (!Pathfinding.PathUtilities.IsPathPossible(pathGraphNode, freeWorkers[i].navAI.unitsGraphNode))
            {
                freeWorkers.Remove(a);
                i--;
            }
        }

        if (freeWorkers.Count > 0)
            return freeWorkers[Random.Range(0, freeWorkers.Count)];
        return null;
    }

    public GameObject CreateWorkerCart()
    {
        GameObject obj = Instantiate(m_workerCartPref);
        return obj;
    }

    public bool canAddNewWorker
    {
        get
        {
            // True while the worker total is below the places ResourceManager reports; for
            // example, 4 workers with 5 places allows one more.
            return m_workers.Count < ResourceManager.instance.workerPlaces;
        }
    }
    public int workerCount
    {
        get
        {
            return m_workers.Count;
        }
    }
    public List<WorkerAgent> workers
    {
        get
        {
            return m_workers;
        }
    }
    public IconRendererObject defaultIconRenderer
    {
        get
        {
            if (m_workers.Count > 0)
                return m_workers[0].iconRenderer;
            else
                return null;
        }
    }
    public bool haveFreeWorker
    {
        get
        {
            // Builds the full free list on every call, so each check is a pass over all workers.
            return GetFreeWorkers().Count > 0;
        }
    }

    public static WorkerManager instance
    {
        get
        {
            return m_instance;
        }
    }
}
