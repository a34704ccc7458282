/*
 * Ties a building's worker slots to the building itself. When the building is disassembled, every
 * worker is freed. Each insert or removal refreshes the workers panel for building types that show
 * workers and calls DataChanged on the building, and removal also clears the worker's in-place
 * flag on it.
 */
using UnityEngine;

public class BuildingWorkingPlace : WorkingPlace
{
    protected override void Start()
    {
        base.Start();
        m_building = GetComponent<BaseBuilding>();
        m_building.onDisassemble += OnDisassemble;
    }

    private void OnDisassemble(BaseBuilding building)
    {
        FreeAllWorkers();
    }

    public override void InsertWorker(WorkerAgent worker, int index)
    {
        base.InsertWorker(worker, index);
        if (BuildingManager.instance.IsBuildingWithWorkers(m_building.type))
        {
            WorkersGUI.instance.UpdateInfo();
        }
        m_building.DataChanged();
    }

    public override void RemoveWorker(WorkerAgent worker)
    {
        base.RemoveWorker(worker);
        if (BuildingManager.instance.IsBuildingWithWorkers(m_building.type))
        {
            WorkersGUI.instance.UpdateInfo();
        }
        m_building.SetWorkerInPlace(worker, false);
        m_building.DataChanged();
    }
}
