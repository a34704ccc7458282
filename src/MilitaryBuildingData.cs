/*
 * Keeps a building's recruit queue, where a workerId of -1 marks an entry with no worker assigned
 * yet. Entries are added unassigned, looked up by first unassigned or by worker, counted by type
 * and removed by reference.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MilitaryBuildingData
{
    public List<RecruitData> recruitQueue = new List<RecruitData>();
    /// <summary>
    /// True when at least one entry still has workerId -1; an empty queue gives false.
    /// </summary>
    public bool needWorkerForRecruit => recruitQueue.Find(x => x.workerId == -1) != null;

    public RecruitData AddRecruitType(AgentType type)
    {
        RecruitData rd = new RecruitData();
        rd.type = type;
        rd.workerId = -1;
        rd.trainingPercent = 0;
        recruitQueue.Add(rd);
        return rd;
    }

    public RecruitData GetNextRecruitData()
    {
        foreach (RecruitData data in recruitQueue)
        {
            if (data.workerId == -1)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry whose workerId equals the argument, so passing -1 behaves like
    /// GetNextRecruitData.
    /// </summary>
    public RecruitData GetRecruitData(int workerId)
    {
        foreach (RecruitData data in recruitQueue)
        {
            if (data.workerId == workerId)
            {
                return data;
            }
        }
        return null;
    }

    public void RemoveRecruit(RecruitData recruitData)
    {
        recruitQueue.Remove(recruitData);
    }

    public int GetUnitsCount(AgentType type)
    {
        int num = 0;
        foreach (RecruitData data in recruitQueue)
        {
            if (data.type == type)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Each later unassigned match overwrites rd, so this returns the last unassigned entry of the
    /// type. If none is unassigned it returns the first match, and null when the type is absent.
    /// </summary>
    public RecruitData GetRecrruitDataForRemoval(AgentType type)
    {
        RecruitData rd = null;
        foreach (RecruitData data in recruitQueue)
        {
            if (data.type == type)
            {
                if (rd == null || data.workerId == -1)
                {
                    rd = data;
                }
            }
        }
        return rd;
    }
}
