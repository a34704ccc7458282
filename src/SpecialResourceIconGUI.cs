/*
 * Icon for one special resource type that can show a selection marker and be greyed out.
 * Enable(false) tints the image grey and stops it receiving raycasts, so it no longer reacts to
 * the pointer; Enable(true) restores white and input.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialResourceIconGUI : MonoBehaviour
{
	[SerializeField]
	SpecialResourcesType m_type = SpecialResourcesType.CAVIAR;
		
	[SerializeField]
	Image m_image;

	[SerializeField]
	GameObject m_selection;

	MarketResourcesGUI m_marketResGUI;

	void Start()
	{
		m_marketResGUI = GetComponentInParent<MarketResourcesGUI>();
	} 

	public SpecialResourcesType type { get { return m_type; } } 

	public void ShowSelection(bool val)
	{
		m_selection.SetActive(val);
	}

	public void Enable(bool val)
	{
		if (val)
		{
			m_image.color = Color.white;
		} 
		else
		{
			m_image.color = Color.gray;		
		}

		m_image.raycastTarget = val;
	}

	public void SwitchSelection()
	{
	}
}
