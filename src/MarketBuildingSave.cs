/*
 * Serializable market save data: model index, current resource type and two state flags.
 */
using System;

[Serializable]
public class MarketBuildingSave : BuildingSave
{
    public int m_modelIndex = 0;
    public int m_currentResourceType = 0;
    public bool m_specialResChosen = false;
    public bool m_waitResource = false;
}
