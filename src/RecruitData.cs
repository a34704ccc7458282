/*
 * One recruit queue entry, where workerId -1 means no worker is assigned.
 */
using System;
using GPUInstancer;

[Serializable]
public class RecruitData
{
    public AgentType type;
    public float trainingPercent = 0;
    public int workerId = -1;

}
