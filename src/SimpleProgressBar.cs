/*
 * Displays a 0 to 1 value as a horizontally scaled bar or a radial fill, with an optional second
 * change bar that animates the difference. When the value rises, Set moves the change bar at once
 * and Update eases the main bar up to it. When it falls, the main bar drops at once and Update
 * shrinks the change bar toward it at a fixed rate. Without a change bar, values are applied
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleProgressBar : MonoBehaviour
{
	[SerializeField]
	SimpleProgressBarMode m_mode;

	[Space(20f)]
	public RectTransform m_bar;

	public RectTransform m_barChange;

	public Image 		 m_radialBar;

	public Image 		 m_radialBarChange;

	/// <summary>
	/// -1 means no value has been set yet, so the first Set is applied instantly.
	/// </summary>
	float m_oldPrc = -1f;
	float m_speed = 0.5f;

	public bool m_showAsPrc;

	/// <summary>
	/// Sign of the last change: positive animates the main bar up, negative animates the change bar
	/// down, 0 leaves Update idle.
	/// </summary>
	float m_dir = 0f;

	bool m_havebarChange = false;

	float add = 0f;

	private void OnEnable()
	{
		m_havebarChange = true;
		if(m_barChange == null && m_radialBarChange == null)
		{
			m_havebarChange = false;
		}
	}

	public void Set(float prc, bool instant = false)
	{
		// NaN and negatives become 0, values above 1 become 1.
		if(prc < 0f || float.IsNaN(prc))
		{
			prc = 0f;
		} 

		if(prc > 1f)
		{
			prc = 1f;
		} 

		if(m_oldPrc == -1f || instant)
		{
			SetBarVal(prc);
			if(m_havebarChange)
			{
			    SetBarChangeVal(prc);
			}

		} 
		else
		{
			m_dir = prc - m_oldPrc;

			if(m_dir < 0f)
			{
				SetBarVal(prc);
			} 
			else
			{
				m_dir = 1f;

				if(m_havebarChange)
				{
					SetBarChangeVal(prc);
				}
				else
				{
					SetBarVal(prc);
				}
			}
		}

		m_oldPrc = prc;
	}

	public void Update()
	{
		if(m_dir == 0f)
		{
			return;
		}

		if(!m_havebarChange)
		{
			return;
		}

		if(m_dir > 0f)
		{
			// Each frame closes 4 times deltaTime of the gap, e.g. a 0.5 gap at 0.016 s closes
			// 0.032.
			add = (barChangeVal - barVal) * Time.deltaTime * 4f;
			SetBarVal(barVal + add);
		} 
		else
		{
			float distance = barVal - barChangeVal;

			add = -m_speed * Time.deltaTime;
			// Clamps the step so the change bar stops exactly on the main bar instead of passing
			// it; the rate is 0.5 per second.
			if(Mathf.Abs(add) > Mathf.Abs(distance))
			{
				add = distance;
			}

			SetBarChangeVal(barChangeVal + add);
		}
	}

	void SetBarChangeVal(float val)
	{
		if(m_mode == SimpleProgressBarMode.HORIZONTAL)
		{
			m_barChange.localScale = new Vector3(val, 1f, 1f);
		} 
		else
		{
			m_radialBarChange.fillAmount = val; 
		}
	}

	public float barChangeVal
	{
		get
		{
			if(m_mode == SimpleProgressBarMode.HORIZONTAL)
			{
				return m_barChange.localScale.x;
			}

			return m_radialBarChange.fillAmount;
		}      
	}

	void SetBarVal(float val)
	{
		if(m_mode == SimpleProgressBarMode.HORIZONTAL)
		{
			m_bar.localScale = new Vector3(val, 1f, 1f);
		} 
		else
		{
			m_radialBar.fillAmount = val;
		}
	}

	public float barVal
	{
		get
		{
			if(m_mode == SimpleProgressBarMode.HORIZONTAL)
			{
				return m_bar.localScale.x;
			} 

			return m_radialBar.fillAmount;
		}
	}

}
