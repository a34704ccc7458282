/*
 * Builds a gradient for the particle system's colour over lifetime from either the normal or the
 * attack colour list, and both lists share the same alpha keys. Start applies the normal colours
 * unless SetAttackColor has already run, and the torch can also be moved down or up to the terrain
 * height.
 */
using System.Collections.Generic;
using UnityEngine;

public class Torch : MonoBehaviour {

	[SerializeField]
	private ParticleSystem m_partSystem;

	[SerializeField]
	private List<Color> m_normalColor = new List<Color>();

	[SerializeField]
	private List<Color> m_attackColor = new List<Color>();

	[SerializeField]
	private List<float> m_alpha = new List<float>();

	[SerializeField]
	private List<float> m_colorTime = new List<float>();

	[SerializeField]
	private List<float> m_alphaTime = new List<float>();

	private bool m_attackColorSet;

	private void Start() {
		if (!m_attackColorSet) {
			SetNormalColor ();
		}
	}

	private void SetColor(List<Color> color) {
		ParticleSystem.ColorOverLifetimeModule overTime =  m_partSystem.colorOverLifetime;

		Gradient colorGradient = new Gradient ();
		GradientColorKey[] colorGradientKeys = new GradientColorKey[color.Count];
		for (int i = 0; i < colorGradientKeys.Length; i++) {
			// m_colorTime is indexed up to the colour list's count, so it needs at least as many
			// entries as the longer colour list.
			colorGradientKeys [i] = new GradientColorKey (color [i], m_colorTime [i]);
		}

		GradientAlphaKey[] alphaGradientKeys = new GradientAlphaKey[m_alpha.Count];
		for (int i = 0; i < alphaGradientKeys.Length; i++) {
			alphaGradientKeys [i] = new GradientAlphaKey (m_alpha [i], m_alphaTime [i]);
		}
		colorGradient.SetKeys (colorGradientKeys, alphaGradientKeys);

		// The module is a handle onto the particle system, so this assignment changes the live
		// system.
		overTime.color = colorGradient;
	}

	public void SetNormalColor() {
		m_attackColorSet = false;

		SetColor (m_normalColor);
	}

	public void SetAttackColor() {
		// In the main menu the attack colours are never applied, and the flag stays as it was.
		if (Game.IN_MAIN_MENU)
			return;
		
		m_attackColorSet = true;
		SetColor (m_attackColor);
	}

	public void UpdateYPosToTerrainHeight() {
		float height = Map.instance.terrain.SampleHeight (transform.position);
		transform.position = new Vector3 (transform.position.x, height, transform.position.z);
	}
}
