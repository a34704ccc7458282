/*
 * Animates a title reveal. Show raises the material's _ShowRadius until it passes 3, then sweeps
 * the light's rotation from blickA to blickB over 1/blickSpeed seconds. Pressing B calls Hide,
 * which resets both stages.
 */
using UnityEngine;

public class TrailerGameName : MonoBehaviour
{
	public Material material;
	public Transform m_light;
	public bool inShow = false;
	public bool inBlick = false;
	public float radius = 0;
	public float blickL = 0;
	public float blickSpeed = 1f;
	Vector3 blickA = new Vector3(25.645f, 40.000f, -2.258f);
	Vector3 blickB = new Vector3(25.645f, -55.000f, -2.258f);
	private ParticleSystem[] particles;

	void Start ()
	{
		Hide ();
		particles = GetComponentsInChildren<ParticleSystem>();
	}

	void Update ()
	{
		if (inShow) {
			// The radius grows by 2.7 every 0.57 s, so it passes 3 after about 0.63 s.
			radius += Time.deltaTime/0.57f*2.7f;
			material.SetFloat ("_ShowRadius", radius);
			if (radius > 3) {
				inShow = false;
				inBlick = true;
			}
		}

		if (inBlick) {
			blickL += Time.deltaTime * blickSpeed;
			if (blickL > 1) {
				// The value is clamped, so the final lerp lands exactly on blickB.
				blickL = 1;
				inBlick = false;
			}
			m_light.transform.localEulerAngles = Vector3.Lerp (blickA, blickB, blickL);
		}

		if (Input.GetKeyDown (KeyCode.B)) {
			Hide ();
		}
	}

	public void Show ()
	{
		inShow = true;
		foreach (var p in particles) {
			p.Play();
		}
	}

	public void Hide ()
	{
		radius = 0;
		material.SetFloat ("_ShowRadius", radius);
		inShow = false;
		inBlick = false;
		blickL = 0;
		m_light.transform.localEulerAngles = blickA;
	}
}
