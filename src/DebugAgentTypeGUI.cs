/*
 * Debug field giving a spawn count for one agent type. Text that fails to parse counts as 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugAgentTypeGUI : MonoBehaviour {

	public AgentType agentType = AgentType.AXEMAN;

	private InputField m_inputField;

	private void Start() {
		m_inputField = GetComponentInChildren<InputField>();
	}

	public int GetCount() {
		int res = 0;
		int.TryParse(m_inputField.text, out res);
		return res;
	}
}
