/*
 * Writes an agent's damage as a TextMeshPro sprite icon for its damage type followed by the
 * amount. It blanks the text for anything that is not an Agent.
 */
using UnityEngine;
using TMPro;

public class DamageStatGUI : MonoBehaviour {
	[SerializeField] private TMP_Text m_text;
	private string m_normalDamageIcon = "damage_normal";
	private string m_arrowDamageIcon = "damage_arrow";
	private string m_pierceDamageIcon = "damage_piercing";
	private string m_siegeDamageIcon = "damage_siege";

	public void Show(BaseAgent baseAgent) {
		Agent agent = baseAgent as Agent;
		if (agent == null) {
			m_text.text = "";
			return;
		}

		DamageDataSO damageData = agent.damageData;

		string iconName = "";
		switch (damageData.damageType) {
			case DamageType.NORMAL:
				iconName = m_normalDamageIcon;
				break;
			case DamageType.ARROW:
				iconName = m_arrowDamageIcon;
				break;
			case DamageType.PIERCING:
				iconName = m_pierceDamageIcon;
				break;
			case DamageType.SIEGE:
				iconName = m_siegeDamageIcon;
				break;
		}

		// Produces, for example, <sprite name="damage_arrow"> 25. An unmatched type leaves the
		// sprite name empty.
		m_text.text = "<sprite name=\"" + iconName + "\"> " + damageData.damage;
	}
}
