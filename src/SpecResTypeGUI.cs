/*
 * Holds a special resource type and the text field that shows its value, both read-only to other
 * code.
 */
using UnityEngine;
using TMPro;

public class SpecResTypeGUI : MonoBehaviour
{
	[SerializeField]
	SpecialResourcesType m_type = SpecialResourcesType.CAVIAR;

	[SerializeField]
	TextMeshProUGUI 	 m_val;

	public SpecialResourcesType type { get { return m_type; } }

	public TextMeshProUGUI val { get { return m_val; } }

}
