/*
 * One row of the line-based enemy army editor. It turns its dropdowns into a main agent and an
 * optional accompanying agent, and parses its danger and distance fields. It resizes itself when
 * siege kinds show the extra row and asks the parent CreateEnemyGUI to resize its container.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateEnemyLineGUI : MonoBehaviour {
	[SerializeField] private GameObject m_addLine;
	[SerializeField] private InputField m_danger;
	[SerializeField] private InputField m_distToPrevLine;
	[SerializeField] private Dropdown m_mainDropdown;
	[SerializeField] private Dropdown m_addDropdown;
	[SerializeField] private Text m_mainLineIndex;
	[SerializeField] private Text m_addLineIndex;

	/// <summary>
	/// ARCHER holds only until Start calls MainAgentChanged, which replaces it for dropdown values
	/// 0 to 8.
	/// </summary>
	private AgentType m_mainAgent = AgentType.ARCHER;
	private AgentType m_addAgent = AgentType.ARCHER;

	private CreateEnemyGUI m_enemyGui;

	private void Start() {
		m_enemyGui = GetComponentInParent<CreateEnemyGUI>();
		ShowAddLine(false);
		MainAgentChanged();
	}

	public void SetIndex(int index) {
		m_mainLineIndex.text = "line " + index;
		m_addLineIndex.text = "line " + index + ".1";
	}

	/// <summary>
	/// The height of the main dropdown's parent row. CreateEnemyGUI and SetHeight both size lines
	/// from it.
	/// </summary>
	public float lineHeight => m_mainDropdown.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
	public bool withAddEnemy => m_addLine.activeSelf;

	public AgentType mainAgent => m_mainAgent;

	public AgentType addAgent => m_addAgent;

	public void MainAgentChanged() {
		switch (m_mainDropdown.value) {
			case 0:
				m_mainAgent = AgentType.AXEMAN; break;
			case 1:
				m_mainAgent = AgentType.AXEMAN_SHIELD; break;
			case 2:
				m_mainAgent = AgentType.ENEMY_ARCHER; break;
			case 3:
				m_mainAgent = AgentType.ENEMY_KNIGHT2H; break;
			case 4:
				m_mainAgent = AgentType.TROLL; break;
			case 5:
				m_mainAgent = AgentType.RAM; break;
			case 6:
				m_mainAgent = AgentType.CATAPULT; break;
			case 7:
				m_mainAgent = AgentType.LADDER; break;
			case 8:
				m_mainAgent = AgentType.SIEGE_TOWER; break;
		}

		// Siege kinds get the extra row for an accompanying agent, which doubles the line's
		// height.
		if (m_mainAgent == AgentType.RAM ||
			m_mainAgent == AgentType.CATAPULT ||
			m_mainAgent == AgentType.LADDER ||
			m_mainAgent == AgentType.SIEGE_TOWER) {
			ShowAddLine(true);
		} else {
			ShowAddLine(false);
		}
	}

	public void AddAgentChanged() {
		// Values outside 0 to 3 keep the previous agent.
		switch (m_addDropdown.value) {
			case 0:
				m_addAgent = AgentType.AXEMAN; break;
			case 1:
				m_addAgent = AgentType.AXEMAN_SHIELD; break;
			case 2:
				m_addAgent = AgentType.ENEMY_ARCHER; break;
			case 3:
				m_addAgent = AgentType.ENEMY_KNIGHT2H; break;
		}
	}

	public void Delete() {
		// Destroy only takes effect at the end of the frame, so the line is detached first to keep
		// ResizeLineContaner from counting it.
		transform.SetParent(null);
		Destroy(this.gameObject);
		m_enemyGui.ResizeLineContaner();
	}

	public int GetDenger() {
		float res = 0;
		// Text that fails to parse gives 0, and decimals are truncated, so "12.9" yields 12.
		if (!float.TryParse(m_danger.text, out res)) {
			return 0;
		}
		return (int)res;
	}

	public float GetDist() {
		float res = 0;
		if (!float.TryParse(m_distToPrevLine.text, out res)) {
			return 0;
		}
		return res;
	}

	private void ShowAddLine(bool val) {
		m_addLine.SetActive(val);
		m_enemyGui.ResizeLineContaner();
		if (val) {
			SetHeight(lineHeight * 2);
			AddAgentChanged();
			return;
		}

		SetHeight(lineHeight);
	}

	private void SetHeight(float h) {
		var r = GetComponent<RectTransform>().sizeDelta;
		r.y = h;
		GetComponent<RectTransform>().sizeDelta = r;
	}
}
