/*
 * Static access point for swapping the mouse cursor texture by CursorType. Game.CURSORS_ENABLED
 * gates each change made through SetCursor.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour {
	public enum CursorType {
		SYSTEM, DEFAULT, ATTACK, SELECT, REPAIR, ROTATION
	}

	[SerializeField] private CursorMode cursorMode = CursorMode.Auto;
	[SerializeField] private Vector2 hotSpot = Vector2.zero;

	[Space(10)]
	[SerializeField] private Texture2D m_default;
	[SerializeField] private Texture2D m_attack;
	[SerializeField] private Texture2D m_select;
	[SerializeField] private Texture2D m_repair;
	[SerializeField] private Texture2D m_rotation;
	private CursorType m_currentCursor = CursorType.DEFAULT;
	private static CursorManager m_instance;

	public CursorType currentCursor => m_currentCursor;
	public static CursorManager instance => m_instance;

	private void OnEnable() {
		// Applies the default cursor on enable even when Game.CURSORS_ENABLED is off, unlike
		// SetCursor.
		Cursor.SetCursor(GetCursorTexture(CursorType.DEFAULT), hotSpot, cursorMode);
		m_currentCursor = CursorType.DEFAULT;
	}

	private void Start() {
		// instance stays null until Start runs.
		m_instance = this;
	}

	/// <summary>
	/// Losing focus restores the default cursor.
	/// </summary>
	private void OnApplicationFocus(bool focus) {
		if (!focus) {
			ResetCursor();
		}
	}

	public void SetCursor(CursorType type) {
		if (Game.CURSORS_ENABLED) {
			Cursor.SetCursor(GetCursorTexture(type), hotSpot, cursorMode);
			m_currentCursor = type;
		}
	}

	public void ResetCursor() {
		SetCursor(CursorType.DEFAULT);
	}

	private Texture2D GetCursorTexture(CursorType type) {
		switch (type) {
			case CursorType.SYSTEM:
				// A null texture makes Unity show the system cursor.
				return null;
			case CursorType.DEFAULT:
				return m_default;
			case CursorType.ATTACK:
				return m_attack;
			case CursorType.SELECT:
				return m_select;
			case CursorType.REPAIR:
				return m_repair;
			case CursorType.ROTATION:
				return m_rotation;
		}

		// Values not listed fall back to the default texture.
		return m_default;
	}

	private void Disable() {
		SetCursor(CursorType.SYSTEM);
	}
}
