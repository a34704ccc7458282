/*
 * Siege not yet built. It exposes its type, its icon and a build time derived from the PriceHolder
 * price, and toggles the SelectableObject outline when selected or deselected.
 */
using UnityEngine;

public class NotBuildedSiege : MonoBehaviour
{
	[SerializeField] private SiegeType m_type;


	public SiegeType type { get { return m_type; } }
	private PriceData m_price;
	/// <summary>
	/// Gold and wood each count 1/20 and stone counts 1/5. For example, gold 100, wood 40 and stone
	/// 10 give 5 + 2 + 2 = 9.
	/// </summary>
	public float buildingTime { get { return m_price.gold / 20f + m_price.wood / 20f + m_price.stone / 5f; } }

	[SerializeField] private IconRendererObject m_icon;

	private SelectableObject m_selectableObj;

	public IconRendererObject icon { get { return m_icon; } }

	private void OnEnable()
	{
		m_price = GetComponent<PriceHolder>().price;
		m_selectableObj = GetComponent<SelectableObject>();
	}


	public void Select()
	{
		m_selectableObj.ShowOutline( true );
	}

	public void Deselect()
	{
		m_selectableObj.ShowOutline( false );
	}
}
