/*
 * Hover handler for a stat display: on mouse over it shows a shadow and asks InfoWindow for the
 * info of m_statType, and on mouse out it hides both.
 */
using UnityEngine;

public class StatElemetGUI : MonoBehaviour
{
	[SerializeField]
	InfoWindowType m_statType = InfoWindowType.STAT_GOLD_INFO;

	[SerializeField]
	GameObject m_shadow;

	void Start()
	{
		m_shadow.SetActive(false);
	}

	void Update()
	{
		
	}

	public virtual void MouseOver()
	{
		m_shadow.SetActive(true);

		RectTransform rectTransform = GetComponent<RectTransform>();

		Vector3 position = InfoWindow.instance.LocalPosition(rectTransform.position);
		// Offsets the converted point left by half the element's width and 5 units down.
		position.x -= (rectTransform.rect.width / 2f);
		position.y -= 5f;

		InfoWindow.instance.ShowStatInfo(position, new Vector2(0f, 1f), m_statType);
	}

	public virtual void MouseOut()
	{
		m_shadow.SetActive(false);
		InfoWindow.instance.HideInfo();
	}
}
