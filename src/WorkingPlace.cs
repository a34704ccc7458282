/*
 * Keeps a building's worker slots as a list in which null marks an empty slot. SetPlacesCount
 * sizes the list, and AddWorker fills a reserved or the first free slot through the virtual
 * InsertWorker, which subclasses extend. FreeWorkerInPlace and FreeAllWorkers reset each worker's
 * work before going through the virtual RemoveWorker. While the component is enabled, a
 * non-military building is registered with WorkersGUI once it is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkingPlace : MonoBehaviour
{
    protected BaseBuilding m_building;
    List<WorkerAgent> m_places = new List<WorkerAgent>();
    /// <summary>
    /// Slot reserved by SetNextWorkerPlace for the next AddWorker; -1 means none, and the
    /// reservation is cleared after one use.
    /// </summary>
    int m_nextWorkerPlace = -1;

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        m_building = GetComponent<BaseBuilding>();
        m_building.onBuilt += OnBuilt;
    }

    void OnBuilt(BaseBuilding building)
    {
        if(m_building is MilitaryBuilding)
        {
            return;
        }

        WorkersGUI.instance.AddBuilding(m_building);
    }

    protected virtual void OnDisable()
    {
        m_building.onBuilt -= OnBuilt;
        if (m_building is MilitaryBuilding)
        {
            return;
        }
        // Skipped in the main menu or when no WorkersGUI instance exists.
        if (!Game.IN_MAIN_MENU && WorkersGUI.instance != null)
        {
            WorkersGUI.instance.RemoveBuilding(m_building);
        }
    }

    /// <summary>
    /// Grows by appending empty slots or shrinks by dropping slots from the end, whatever they
    /// hold. A list of 3 set to 1 keeps only slot 0.
    /// </summary>
    public void SetPlacesCount(int count)
    {
        if(count > m_places.Count)
        {
            while(count > m_places.Count)
            {
                m_places.Add(null);
            }
        }
        if (count < m_places.Count)
        {
            while (count < m_places.Count)
            {
                m_places.RemoveAt(m_places.Count - 1);
            }
        }
    }

    public virtual void AddWorker(WorkerAgent worker)
    {
        if (m_places.Contains(worker))
            return;

        // haveFreePlace is virtual, so subclasses can refuse a worker even when a slot is empty.
        // The base check also keeps GetFirstFreePlace from returning -1 here.
        if (haveFreePlace)
        {
            if (m_nextWorkerPlace >= 0)
            {
                InsertWorker(worker, m_nextWorkerPlace);
                m_nextWorkerPlace = -1;
            }
            else
            {
                InsertWorker(worker, GetFirstFreePlace());
            }
        }
    }
    public virtual void InsertWorker(WorkerAgent worker, int index)
    {
        if (m_places.Contains(worker))
            return;
        // Throws for an index outside the current slots.
        if (index < 0 || index >= m_places.Count)
            throw new System.IndexOutOfRangeException();
        m_places[index] = worker;
    }
    public virtual void RemoveWorker(WorkerAgent worker)
    {
        // Clears every slot holding the worker and leaves the slot count unchanged.
        for(int i = 0; i < m_places.Count; i++)
        {
            if(m_places[i] == worker)
            {
                m_places[i] = null;
            }
        }
    }
    public void FreeAllWorkers()
    {
        for(int i = 0; i < m_places.Count; i++)
        {
            if (m_places[i] != null)
            {
                FreeWorkerInPlace(i);
            }
        }
    }

    public void FreeWorkerInPlace(int index)
    {
        if (index < 0 || index >= m_places.Count)
            throw new System.IndexOutOfRangeException();
        if (m_places[index] != null)
        {
            // ResetWork runs before RemoveWorker, which in subclasses may also refresh the GUI and
            // the building's data.
            m_places[index].ResetWork();
            RemoveWorker(m_places[index]);
        }
    }

    public int GetWorkerCount()
    {
        int result = 0;
        foreach(var place in m_places)
        {
            if(place != null)
            {
                result++;
            }
        }
        return result;
    }
    public void SetNextWorkerPlace(int index)
    {
        m_nextWorkerPlace = index;
    }
    public WorkerAgent GetWorker(int index)
    {
        if (index < 0 || index >= m_places.Count)
            throw new System.IndexOutOfRangeException();
        return m_places[index];
    }
    private int GetFirstFreePlace()
    {
        for (int i = 0; i < m_places.Count; i++)
        {
            if (m_places[i] == null)
            {
                return i;
            }
        }
        return -1;
    }
    public bool HaveWorker(int index)
    {
        return GetWorker(index) != null;
    }

    public int workerPlace
    {
        get
        {
            return m_places.Count;
        }
    }
    public virtual bool haveFreePlace
    {
        get
        {
            return GetFirstFreePlace() >= 0;
        }
    }
}
