/*
 * Hands idle workers to buildings that want one, one building per check. UpdateQueue runs at most
 * every 0.2 seconds of accumulated frame time, gathers free workers from the list passed in, and
 * walks the registered buildings in insertion order; the first one that FindWorker can serve ends
 * the pass. With several candidates, a multi-target path search from the building picks the worker
 * it reaches, and OnPathFound finishes the assignment; m_inSearch blocks new passes until that
 * callback runs. Subclasses narrow the choice through IsWorkerFree, IsNeedWorker and
 * AdditionalWorkerFilter.
 */
using Pathfinding;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BuildingsQueue : MonoBehaviour
{
    protected BuildingsQueueType m_type;

    /// <summary>
    /// Set on each check from the argument of UpdateQueue and read by GetFreeWorkers; it refers to
    /// the caller's list.
    /// </summary>
    protected List<WorkerAgent> m_workers;


    protected List<WorkerAgent> m_freeWorkers = new List<WorkerAgent>();
    private List<BaseBuilding> m_buildings = new List<BaseBuilding>();

    private Seeker m_seeker;
  
    private float m_checkBuildingQueueTime = 0.2f;

    private float m_currentCheckBuildingQueueTime;
    private bool m_inSearch;

    /// <summary>
    /// One entry per pending assignment, linking a building, its path request and its candidate
    /// workers; an entry is removed when the assignment completes, the path fails or the building
    /// is removed.
    /// </summary>
    private List<BuildingSearchData> m_buildingsSearchData = new List<BuildingSearchData>();

    protected virtual void Start()
    {
        m_seeker = GetComponentInChildren<Seeker>();
    }

    /// <summary>
    /// A building already in the queue is not added twice, so repeated calls have no effect.
    /// </summary>
    public void AddBuilding(BaseBuilding building)
    {
        if (!m_buildings.Contains(building))
        {
            m_buildings.Add(building);
        }
    }

    /// <summary>
    /// Also drops any pending search for the building and clears the in-search condition on its
    /// candidates, so IsWorkerFree accepts them again.
    /// </summary>
    public void RemoveBuilding(BaseBuilding building)
    {
        m_buildings.Remove(building);

        BuildingSearchData data = GetBuildingData(building);
        if (data != null)
        {
            data.m_workers.ForEach(x => x.RemoveCondition(Conditions.WORKER_IN_SEARCH_BUILDING_FOR_WORK));
            m_buildingsSearchData.Remove(data);
        }
    }

    public void UpdateQueue(List<WorkerAgent> workers)
    {
        // A path request is still outstanding; waiting keeps its candidates from being handed to a
        // second search.
        if (m_inSearch) return;
        if (m_buildings.Count == 0) return;

        // Time accumulates across frames; e.g. at 60 fps about 12 frames pass before the 0.2
        // second check fires.
        m_currentCheckBuildingQueueTime += Time.deltaTime;
        if(m_currentCheckBuildingQueueTime >= m_checkBuildingQueueTime)
        {
            m_currentCheckBuildingQueueTime = 0.0f;
            m_workers = workers;
            m_freeWorkers = GetFreeWorkers();
            if (m_freeWorkers.Count == 0) return;

            // Buildings are tried in the order they were added, and returning after the first
            // success limits each pass to one assignment or one path request.
            foreach (BaseBuilding building in m_buildings)
            {
                if (IsNeedWorker(building))
                {
                    if(FindWorker(building))
                    {
                        return;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Returns true when a worker was assigned directly or a path search was started for this
	/// building.
	/// </summary>
	private bool FindWorker(BaseBuilding building)
    {
        if (m_freeWorkers.Count > 0)
        {
            // With one free worker no path search runs: if the building has a free agent position
            // from that worker's graph node, the worker is assigned at once. The search entry is
            // added first because WorkerFound finds it through the worker.
            if (m_freeWorkers.Count == 1)
            {
                    
                    if (building.nearBuildingPositionsManager.
                        GetFreeNearBuildingPositions
                        (NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH,
                        m_freeWorkers[0].unitsGraphNode, true) != null)
                    {
                        m_buildingsSearchData.Add(new BuildingSearchData(building, null, m_freeWorkers));

                        WorkerFound(m_freeWorkers[0]);

                        return true;
                    }
                
            }
            else
            {
                // Only workers for whom the building has a free agent position from their graph
                // node stay candidates.
                List<WorkerAgent> tempWorkers = new List<WorkerAgent>();

                for (int i = 0; i < m_freeWorkers.Count; i++)
                {
                    if (building.nearBuildingPositionsManager.
                        GetFreeNearBuildingPositions
                        (NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH,
                        m_freeWorkers[i].unitsGraphNode, true) != null)
                    {
                        tempWorkers.Add(m_freeWorkers[i]);
                    } 
                }

                AdditionalWorkerFilter(tempWorkers);
                List<Vector3> endPoints = new List<Vector3>();
                // endPoints follows the order of tempWorkers, so the path's chosenTarget index
                // maps back to a worker; e.g. candidates [A, B, C] and chosenTarget 1 select B.
                tempWorkers.ForEach(x => endPoints.Add(x.position));
                // Marking the candidates makes IsWorkerFree reject them until OnPathFound or
                // RemoveBuilding clears the mark.
                tempWorkers.ForEach(x => x.AddCondition(Conditions.WORKER_IN_SEARCH_BUILDING_FOR_WORK));

                if (endPoints.Count > 0)
                {
                    // The search runs from the building to every candidate position, and its
                    // result arrives later in OnPathFound.
                    MultiTargetPath path = m_seeker.StartMultiTargetPath(building.position, endPoints.ToArray(), true, OnPathFound, 1);
                    m_inSearch = true;

                    m_buildingsSearchData.Add(new BuildingSearchData(building, path, tempWorkers));

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Workers with BUILDER_24_7 get the building as their build target; all others are asked to
    /// change work to it. The search entry is then dropped.
    /// </summary>
    private void WorkerFound(WorkerAgent worker)
    {
        if (worker != null)
        {

            BuildingSearchData data = GetBuildingData(worker);

            {
                if (worker.HaveCondition(Conditions.BUILDER_24_7))
                {
                    worker.SetBuilderTarget(data.m_building);
                }
                else
                {
                    worker.TryChangeWork(data.m_building, false);
                }
                
            }
            m_buildingsSearchData.Remove(data);

        }
    }

    protected virtual void SetWorkToWorker(WorkerAgent worker, BuildingSearchData bData)
    {
    }

    private BuildingSearchData GetBuildingData(MultiTargetPath path)
    {
        return m_buildingsSearchData.Find(x => x.m_path == path);
    }

    private BuildingSearchData GetBuildingData(BaseBuilding building)
    {
        return m_buildingsSearchData.Find(x => x.m_building == building);
    }

    /// <summary>
    /// Returns the first entry whose candidate list holds the worker, or null if none does.
    /// </summary>
    private BuildingSearchData GetBuildingData(WorkerAgent worker)
    {
        foreach(BuildingSearchData data in m_buildingsSearchData)
        {
            if (data.m_workers.Contains(worker))
            {
                return data;
            }
        }
        return null;
    }

    private void OnPathFound(Path path)
    {
        // Cleared first so that the next UpdateQueue pass can run even when RemoveBuilding has
        // already dropped the entry.
        m_inSearch = false;

        MultiTargetPath mPath = (MultiTargetPath)path;
        BuildingSearchData data = GetBuildingData(mPath);
        if (data == null) return;

        data.m_workers.ForEach(x => x.RemoveCondition(Conditions.WORKER_IN_SEARCH_BUILDING_FOR_WORK));

        // On a failed path the candidates are already unmarked, so they become free for the next
        // pass without an assignment.
        if (path.error)
        {
            m_buildingsSearchData.Remove(data);
            return;
        }

        WorkerFound(data.m_workers[mPath.chosenTarget]);
        m_buildingsSearchData.Remove(data);
    }

    

    private List<WorkerAgent> GetFreeWorkers()
    {
        List<WorkerAgent> freeWorkers = new List<WorkerAgent>();

        foreach(WorkerAgent worker in m_workers)
        {
            if (IsWorkerFree(worker))
            {
                freeWorkers.Add(worker);
            }
        }

        return freeWorkers;
    }

    /// <summary>
    /// A worker is free only if no search holds it, it is ready (clothes changed for BUILDER_24_7
    /// workers, ready for work for all others), it has no building to build or repair, and its
    /// navigation node is known.
    /// </summary>
    protected virtual bool IsWorkerFree(WorkerAgent worker)
    {
        if (worker.HaveCondition(Conditions.WORKER_IN_SEARCH_BUILDING_FOR_WORK)) return false;
        if(worker.HaveCondition(Conditions.BUILDER_24_7))
        {
            if(!worker.HaveConditions(Conditions.WORKER_CLOTHES_CHANGED))
            {
                return false;
            }
        }
        else if (!worker.HaveCondition(Conditions.WORKER_READY_FOR_WORK)) return false;
        if (worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) || worker.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR)) return false;
        if (worker.navAI.unitsGraphNode == null) return false;
        return true;
    }

    protected virtual void AdditionalWorkerFilter(List<WorkerAgent> workers)
    {

    }

    /// <summary>
    /// A building needs a worker only while no builder is on the way and building work is not in
    /// progress.
    /// </summary>
    protected virtual bool IsNeedWorker(BaseBuilding building)
    {
        return !building.haveBuilderInWay && !building.inBuildingProcess;
    }

    public BuildingsQueueType type { get { return m_type; } }

    protected class BuildingSearchData
    {
        public BaseBuilding m_building;
        public MultiTargetPath m_path;
        public List<WorkerAgent> m_workers;

        public BuildingSearchData(BaseBuilding building, MultiTargetPath path, List<WorkerAgent> workers)
        {
            m_building = building;
            m_path = path;
            m_workers = workers;
        }
    }
}
