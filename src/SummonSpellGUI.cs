/*
 * Button for a summon spell with a cooldown. CastSpell hands the spell object's
 * SummonAncientArchers a reference back to this button and activates it. StartCooldown disables
 * the button, dims the icon and resets a progress bar. Update grows that bar vertically until
 * m_rechardgeTime passes, then hides it and restores the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummonSpellGUI : MonoBehaviour
{
	[SerializeField]
	GameObject m_spell;

	[SerializeField]
	Image m_icon;

	[SerializeField]
	Image m_progressBar;

	[SerializeField]
	float m_rechardgeTime = 20f;

	float m_currentTime;
	
	Button m_button;

	bool m_inRecharge = false;

	void OnEnable()
	{
		m_button = GetComponent<Button>();
		m_progressBar.enabled = false;
	}

	void Update()
	{
		if(m_inRecharge)
		{
			m_currentTime += Time.deltaTime;
			if(m_currentTime > m_rechardgeTime)
			{
				m_progressBar.enabled = false;
				m_inRecharge = false;
				m_button.interactable = true;
				m_icon.color = new Color(1f, 1f, 1f, 1f);
			}

			// Scale is elapsed over total, e.g. 5 s of 20 s gives 0.25; on the finishing frame it
			// is just above 1, with the bar already disabled.
			m_progressBar.transform.localScale = new Vector3(1f, m_currentTime / m_rechardgeTime, 1f);
		}
	}

	public void CastSpell()
	{
		m_spell.GetComponent<SummonAncientArchers>().spellGUI = this;
		m_spell.SetActive(true);
	}

	public void StartCooldown()
	{
		m_button.interactable = false;

		m_inRecharge = true;
		m_icon.color = new Color(1f, 1f, 1f, 0.5f);

		m_progressBar.enabled = true;
		m_progressBar.transform.localScale = new Vector3(1f, 0f, 1f);

		m_currentTime = 0f;
	}
}
