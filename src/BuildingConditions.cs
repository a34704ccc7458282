/*
 * Groups four serializable Condition references about building state so they can be assigned as
 * one group.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BuildingConditions
{
    public Condition m_BUILDING_DEBRIS_CREATED;
    public Condition m_BUIDLING_NEED_DISASSEMBLE;
    public Condition m_NEED_INSTABUILD;
    public Condition m_MODIFIYNG_TERRAIN;  
}
