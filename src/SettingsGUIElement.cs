/*
 * Tags a settings page object with the type SettingsGUI uses to show or hide it.
 */
using UnityEngine;

public class SettingsGUIElement : MonoBehaviour
{
	[SerializeField]
	SettingsGUIElementType m_type;

	public SettingsGUIElementType type { get { return m_type; } }
}
