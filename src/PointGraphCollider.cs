/*
 * Tracks which embedded point graphs the agent's trigger currently overlaps. Entering a first
 * graph lifts NavAI's graph constraint and sets ON_POINT_GRAPH; leaving the last tracked graph
 * restores the constraint and clears the condition. Each graph appears in the list at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointGraphCollider : MonoBehaviour {

    List<ImbeddedPointGraph> m_pointGraphs = new List<ImbeddedPointGraph>();

    Agent m_agent;

    void OnEnable() {
        // The agent is taken from a parent, so this trigger sits on a child of the agent.
        m_agent = GetComponentInParent<Agent>();
    }

    void OnTriggerEnter(Collider other) {
            ImbeddedPointGraph pointGraph = other.GetComponentInParent<ImbeddedPointGraph>();
            if (pointGraph) {
                if (!m_pointGraphs.Contains(pointGraph)) {
                    m_pointGraphs.Add(pointGraph);
                }
                // Checked after adding, so it also runs on repeat entries while exactly one graph
                // is tracked.
                if (m_pointGraphs.Count == 1) {
                    m_agent.navAI.constrainInsideGraph = false;
                    m_agent.AddCondition(Conditions.ON_POINT_GRAPH);
                }
            }
    }

    void OnTriggerExit(Collider other) {
            ImbeddedPointGraph imbeddedPointGraph = other.gameObject.GetComponentInParent<ImbeddedPointGraph>();
            if (imbeddedPointGraph != null) {

                m_pointGraphs.Remove(imbeddedPointGraph);

                if (m_pointGraphs.Count == 0) {
                    m_agent.navAI.constrainInsideGraph = true;
                    m_agent.RemoveCondition(Conditions.ON_POINT_GRAPH);
                }

            }

    }



}
