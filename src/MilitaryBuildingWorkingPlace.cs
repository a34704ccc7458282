/*
 * Gives each worker added to a military building its recruit data. While a save is loading it
 * looks up the record stored for the worker's id; otherwise it takes the building's next record,
 * zeroes its training and stamps the worker id. Recruit data is reset before removal, and a slot
 * counts as free only while the building needs a worker for recruiting.
 */
using UnityEngine;

public class MilitaryBuildingWorkingPlace : BuildingWorkingPlace
{
    MilitaryBuilding m_militaryBuilding;
    protected override void Start()
    {
        base.Start();
        m_militaryBuilding = m_building as MilitaryBuilding;
    }

    public override void AddWorker(WorkerAgent worker)
    {
        base.AddWorker(worker);
        RecruitData recruitData = null;
        if (Game.IN_SAVE_LOAD_GAME)
        {
            recruitData = m_militaryBuilding.GetRecruitData(worker.id);
        }
        else
        {
            recruitData = m_militaryBuilding.GetNextRecruitData();
            recruitData.trainingPercent = 0f;
            recruitData.workerId = worker.id;
        }

        worker.recruitData = recruitData;
        m_militaryBuilding.DataChanged();
    }

    public override void RemoveWorker(WorkerAgent worker)
    {
        worker.ResetRecruitData();

        base.RemoveWorker(worker);
    }

    public override bool haveFreePlace
    {
        get
        {
            return base.haveFreePlace && m_militaryBuilding.needWorkerForRecruit;
        }
    }
}
