/*
 * Drives a second camera that renders the scene with a replacement shader into two render
 * textures, one for outline colour and one for outline-only depth, matching the main camera's clip
 * planes, aspect and pixel size. Init must run before the render calls, because it creates the
 * textures. Each frame the camera also animates a body-alpha value on the outline material while a
 * blink is active.
 */
using UnityEngine;

public class OutlineCamera : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so instance is null until this object's Start has run.
	/// </summary>
	private static OutlineCamera m_instance = null;
	public static OutlineCamera instance
	{
		get
		{
			return m_instance;
		}
	}

	[SerializeField]
	private Camera m_mainCam = null;

	[SerializeField]
	private Camera m_cam = null;

	[SerializeField]
	private SingleMaterialImageEffect m_outlineImageEffect = null;

	[SerializeField]
	private Material m_outlineImageEffectMaterial = null;

	public Shader m_replacementShader = null;

	public RenderTexture m_colorRenderTexture = null;
	public RenderTexture m_outlineDepthTexture = null;

	public float m_baseOutlineBodyAlpha = 0.15f;
	public float m_outlineBlinkSpeed = 1f;
	private float m_outlineBodyAlpha = 0.5f;
	private float m_outlineBlinkDir = 1f;

	private Material m_outlineMaterial = null;

	public bool m_inBlink = false;

	private void Start()
	{
		m_instance = this;
		m_outlineBodyAlpha = m_baseOutlineBodyAlpha;
		m_outlineMaterial = GetComponent<SingleMaterialImageEffect>().m_material;
		// Start and UpdateOutlineBlink write _BodyAlpha to the material taken from this object's
		// own SingleMaterialImageEffect.
		m_outlineMaterial.SetFloat("_BodyAlpha", m_outlineBodyAlpha);
	}

	public void Init()
	{
		m_cam.enabled = false;
		m_cam.nearClipPlane = m_mainCam.nearClipPlane;
		m_cam.farClipPlane = m_mainCam.farClipPlane;
		CreateRenderTexture();
	}

	private void Update()
	{
		m_cam.aspect = m_mainCam.aspect;
		UpdateOutlineBlink();
	}

	private void CreateRenderTexture()
	{
		int div = 1;
		// div is 1, so both textures match the main camera's pixel size; a 1920x1080 view gives
		// two 1920x1080 textures with a 24-bit depth buffer.
		m_colorRenderTexture = new RenderTexture(m_mainCam.pixelWidth / div, m_mainCam.pixelHeight / div, 24, RenderTextureFormat.ARGB32);
		m_outlineDepthTexture = new RenderTexture(m_mainCam.pixelWidth / div, m_mainCam.pixelHeight / div, 24, RenderTextureFormat.ARGB32);
	}

	public void RenderOutlineColor()
	{
		m_outlineImageEffectMaterial.SetFloat("_UseDepth", 0f);

		m_cam.targetTexture = m_colorRenderTexture;
		// Objects are drawn with the replacement shader's subshader whose OutlineColor tag value
		// matches their own; objects whose shaders lack that tag are skipped.
		m_cam.SetReplacementShader(m_replacementShader, "OutlineColor");
		m_cam.Render();
	}

	public void RenderOnlyOutline()
	{
		m_outlineImageEffectMaterial.SetFloat("_UseDepth", 1f);

		m_cam.targetTexture = m_outlineDepthTexture;
		m_cam.SetReplacementShader(m_replacementShader, "OnlyOutline");
		m_cam.Render();
	}

	public RenderTexture colorRenderTexture
	{
		get
		{
			return m_colorRenderTexture;
		}
	}

	public RenderTexture outlineDepthTexture
	{
		get
		{
			return m_outlineDepthTexture;
		}
	}

	private void UpdateOutlineBlink()
	{
		if(m_inBlink)
		{
			// Alpha climbs to 1 and then falls back; with a base of 0.15 and a speed of 1, that
			// takes about 0.85 s up and 0.85 s down, after which the blink ends and alpha resets
			// to the base.
			m_outlineBodyAlpha += Time.deltaTime * m_outlineBlinkDir * m_outlineBlinkSpeed;

			if (m_outlineBodyAlpha > 1f)
			{
				m_outlineBodyAlpha = 1f;
				m_outlineBlinkDir = -1f;
			}
			if (m_outlineBodyAlpha < m_baseOutlineBodyAlpha)
			{
				m_inBlink = false;
				m_outlineBlinkDir = 1f;
				m_outlineBodyAlpha = m_baseOutlineBodyAlpha;
			}

			m_outlineMaterial.SetFloat("_BodyAlpha", m_outlineBodyAlpha);
		}
	}

	public void OutlineBlink()
	{
		m_inBlink = true;

	}
}
