/*
 * Seat on a siege for one crew Agent. It stores or clears that agent and snaps its own height to
 * the terrain every frame.
 */
using UnityEngine;

public class SiegeAgentPlace : MonoBehaviour
{
	private Agent m_agent;
	public Vector3 position => transform.position;
	public bool isFree => m_agent == null;
	public Agent agent => m_agent;

	public void SetAgent(Agent agent)
	{
		m_agent = agent;
	}

	public void ResetAgent()
	{
		m_agent = null;
	}

	public void ResetAgentWithCheck(Agent checkAgent)
	{
		// Clears the seat only if the given agent still holds it, so releasing an agent that has
		// moved on does not evict a newer occupant.
		if (m_agent == checkAgent)
			ResetAgent();
	}

	public bool HaveAgent(Agent agent)
	{
		return m_agent == agent;
	}

	public void Update()
	{
	Vector3 shellPos = this.transform.position;

	float terrainY = TerrainEditor.instance.terrain.SampleHeight(shellPos);
	shellPos.y = terrainY;
	this.transform.position = shellPos;
    }
}
