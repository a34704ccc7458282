/*
 * Wraps a SimpleProgressBar as a health bar that can be shown, hidden, filled and tinted;
 * visibility is the GameObject's own active flag.
 */
using UnityEngine;

public class SingleHpBarGUI : MonoBehaviour
{
	[SerializeField]
	GameObject m_bar;

	[SerializeField]
	SimpleProgressBar m_progressBar;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetScale(float val)
	{
		m_progressBar.Set(val);
	}

	public void SetColor(Color color)
	{
		m_bar.GetComponent<UnityEngine.UI.Image>().color = color;
	}

	public bool isShowing
	{
		get
		{
			return gameObject.activeSelf;
		}
	}
}
