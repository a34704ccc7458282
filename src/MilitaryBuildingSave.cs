/*
 * Serializable building save that carries the recruit queue data.
 */
using System;

[Serializable]
public class MilitaryBuildingSave : BuildingSave
{
    public MilitaryBuildingData m_data;
}
