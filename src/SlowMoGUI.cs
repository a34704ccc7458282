/*
 * Switches game time between normal and quarter speed through two buttons or the R and T keys,
 * starting at normal speed. With dev features on, Y stops time and U runs it four times faster. No
 * key acts while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlowMoGUI : MonoBehaviour
{
	[SerializeField]
	Button m_scale1;

	[SerializeField]
	Button m_scale025;

	void Start()
	{
		Scale1();
	}

	void Update()
	{
		if(!Game.instance.paused)
		{
			if(Input.GetKeyDown(KeyCode.R))
			{
				Scale1();
			} 

			if(Input.GetKeyDown(KeyCode.T))
			{
				Scale025();
			} 

			if(Game.instance.devFeatures)
			{
				if(Input.GetKeyDown(KeyCode.Y))
				{
					Time.timeScale = 0f;
				} 

				if(Input.GetKeyDown(KeyCode.U))
				{
					Time.timeScale = 4f;
				} 
			}
		}
	}

	public void Scale1()
	{
		m_scale1.Select();
		// The active speed's button stays selected and non-interactable so it reads as the current
		// choice.
		m_scale025.OnDeselect(null);

		m_scale1.interactable   = false;
		m_scale025.interactable = true;

		Time.timeScale = 1f;
	}

	public void Scale025()
	{
		m_scale025.Select();
		m_scale1.OnDeselect(null);

		m_scale025.interactable = false;
		m_scale1.interactable   = true;

		Time.timeScale = 0.25f;
	}
}
