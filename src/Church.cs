/*
 * Tracks agents being resurrected at a church, with a progress value per agent capped at 1, and
 * shares one gather point across all churches. The first church placed seeds the shared point from
 * its exit position, a click on any church moves it, and every placed church re-derives its exit
 * position from it each frame. Resurrection progress is written into ChurchSave as agent id and
 * value pairs and rebuilt from them through LoadRessurectedAgents.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public struct ChurchResAgentSave
{
    public int id;
    public float prc;

    public ChurchResAgentSave(int _id, float _prc)
    {
        id = _id;
        prc = _prc;
    }
}

[Serializable]
public class ChurchSave : BuildingSave
{
    public List<ChurchResAgentSave> m_resAgentsSave = new List<ChurchResAgentSave>();
}

public class Church : BaseBuilding
{
    private Dictionary<Agent, float> m_beingRessurectedAgents = new Dictionary<Agent, float>();
    [SerializeField] private GameObject m_gatherPoint;
    [SerializeField] private SimpleAudioEvent m_gatherPointChanged;
    /// <summary>
    /// Shared by every church; while it equals Vector3.zero it counts as unset, and the next placed
    /// church seeds it from its own exit position.
    /// </summary>
    private static Vector3 s_allChurchesGatherPoint = Vector3.zero;

    public delegate void ResAgentAdded(Agent agent);
    public event ResAgentAdded onResAgentAdded;
    public delegate void ResAgentRemoved(Agent agent);
    public event ResAgentRemoved onResAgentRemoved;

    public override void OnEnable()
    {
        m_gatherPoint.SetActive(false);
        base.OnEnable();
    }

    public override void Place(MapCell cell)
    {
        base.Place(cell);

        if (s_allChurchesGatherPoint.Equals(Vector3.zero))
            s_allChurchesGatherPoint = transform.TransformPoint(m_exitBuildingPosition);
    }

    protected override void Update()
    {
        base.Update();
        // Converted to local space each frame, so a gather point moved from another church also
        // moves this church's exit.
        if (m_placed)
            m_exitBuildingPosition = transform.InverseTransformPoint(s_allChurchesGatherPoint);
    }

    public void AddResAgent(Agent agent)
    {
        // Duplicates are ignored and raise no event; a new agent starts at progress 0.
        if (!m_beingRessurectedAgents.ContainsKey(agent))
        {
            m_beingRessurectedAgents.Add(agent, 0);

            if (onResAgentAdded != null)
                onResAgentAdded.Invoke(agent);
        }
    }

    public void RemoveResAgent(Agent agent)
    {
        // The removed event is raised even when the agent was not in the dictionary.
        m_beingRessurectedAgents.Remove(agent);

        if (onResAgentRemoved != null)
            onResAgentRemoved.Invoke(agent);
    }

    public void UpdateResPercent(Agent agent, float val)
    {
        // The indexer adds the agent if it is absent; values above 1 are capped, so 1.3 is stored
        // as 1.
        m_beingRessurectedAgents[agent] = Mathf.Min(1f, val);
    }

    public float GetResPercent(Agent agent)
    {
        // Throws if the agent was never added.
        return m_beingRessurectedAgents[agent];
    }

    #region Save load
    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);
        ChurchSave _save = (ChurchSave)save;

        // Appends rather than replaces: each call adds one entry per tracked agent to the save's
        // list.
        foreach (KeyValuePair<Agent, float> pair in m_beingRessurectedAgents)
        {
            ChurchResAgentSave resAgentSave = new ChurchResAgentSave(pair.Key.id, pair.Value);
            _save.m_resAgentsSave.Add(resAgentSave);
        }
    }

    public void LoadRessurectedAgents(ChurchSave save)
    {
        Agent agent;

        foreach (ChurchResAgentSave resAgent in save.m_resAgentsSave)
        {
            agent = Game.instance.GetAgentById(resAgent.id);
            AddResAgent(agent);
            UpdateResPercent(agent, resAgent.prc);
        }
    }

    public Agent GetLoadedResAgent()
    {
        foreach (KeyValuePair<Agent, float> pair in m_beingRessurectedAgents)
        {
            // Returns the first agent in dictionary enumeration order that lacks
            // BEING_RESURRECTED, or null when every tracked agent has it.
            if (!pair.Key.HaveCondition(Conditions.BEING_RESURRECTED))
            {
                return pair.Key;
            }
        }

        return null;
    }
    #endregion



    protected override void OnSelected()
    {
        m_gatherPoint.SetActive(true);
        m_gatherPoint.transform.position = s_allChurchesGatherPoint;
        base.OnSelected();
    }

    protected override void OnDeselected()
    {
        m_gatherPoint.SetActive(false);
        base.OnDeselected();
    }

    public override void OnActionClick(Vector3 position)
    {
        base.OnActionClick(position);

        // Writing the static point moves the gather point for every church.
        s_allChurchesGatherPoint = position;
        m_gatherPoint.transform.position = position;
        m_gatherPointChanged.Play(m_audioSource);
    }

    public Dictionary<Agent, float> beingRessurectedAgents { get { return m_beingRessurectedAgents; } }
}
