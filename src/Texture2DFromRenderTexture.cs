/*
 * Copies a render texture into a Texture2D the CPU can read and lets callers sample that copy at a
 * world position. The copy is made in Update only after m_needUpdateTexture is raised, and because
 * that field is protected, only this class or a subclass can raise it.
 */
using UnityEngine;

public class Texture2DFromRenderTexture : MonoBehaviour {

	[SerializeField]
	private RenderTexture m_renderTexture;

	[SerializeField]
	private Texture2D m_texture;

	[SerializeField]
	private TextureFormat m_textureFormat = TextureFormat.R16;

	protected bool m_needUpdateTexture;

	private void Update() {
		if (m_needUpdateTexture) {
			m_needUpdateTexture = false;

			UpdateTexture();
		}
	}

	protected void UpdateTexture() {
		if (m_texture == null) {
			m_texture = new Texture2D (m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
		}
		// ReadPixels copies from the active render texture, so this assignment must come before
		// it.
		RenderTexture.active = m_renderTexture;

		m_texture.ReadPixels (new Rect (0, 0, m_renderTexture.width, m_renderTexture.height), 0, 0);
		m_texture.Apply ();
	}

	public Color GetColor(Vector3 worldPos) {
		// The 2D projection divided by 240 is used as UV; for example, a component of 120 on a
		// 512-pixel texture gives pixel 256.
		Vector2 uv = HandyFunctions.XYZtoXY (worldPos) / 240f;

		Vector2Int pixelPos = new Vector2Int (
			(int)(uv.x * m_texture.width),
			(int)(uv.y * m_texture.height)
		);

		return m_texture.GetPixel (pixelPos.x, pixelPos.y);
	}
}
