/*
 * Keeps one set of camera values per preset button and switches between them. Pressing a preset
 * button saves the active preset and loads the chosen one into the camera holder, the camera
 * target and the input fields. Each field's Update method pushes the typed value to the holder or
 * target and into the active preset. Start creates the presets, changes preset 1's speeds and
 * finally activates preset 0.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CameraSettingsGUI : MonoBehaviour
{
	/// <summary>
	/// Holds one CameraSettings per preset button, created in Start. LoadSetting reads from it and
	/// SaveSettings writes m_currentSetting back under m_currentButton.
	/// </summary>
	private Dictionary<Button, CameraSettings> m_settings = new Dictionary<Button, CameraSettings>();

	[SerializeField] private CameraHolder m_cameraHolder;

	[SerializeField] private TMP_InputField m_moveSpeed;
	[SerializeField] private TMP_InputField m_rotationSpeed;
	[SerializeField] private TMP_InputField m_targetYPosition;
	[SerializeField] private Transform m_cameraTarget;

	[SerializeField] private TMP_InputField m_zScrollStep;
	[SerializeField] private TMP_InputField m_zScrollSpeed;

	[SerializeField] private List<Button> m_settingsButtons;

	private Button m_currentButton;
	private CameraSettings m_currentSetting;

	void Start()
	{
		foreach (var button in m_settingsButtons)
		{
			var settings = new CameraSettings();
			settings.Init();
			m_settings.Add(button, settings);
		}

		// Start needs at least two buttons. Preset 1 is loaded so its speeds can be set to 5 and
		// 12 and stored. The camera holder only gets those values when preset 1 is loaded again,
		// because OnButtonPress next saves preset 1 and switches to preset 0.
		LoadSetting(m_settingsButtons[1]);


		m_currentSetting.moveSpeed = 5f;
		m_currentSetting.rotationSpeed = 12;
		SaveSettings();

		OnButtonPress(m_settingsButtons[0]);
	}

	/// <summary>
	/// float.Parse throws on text that is not a number, so then neither the holder nor the preset
	/// changes. The same holds for the other Update methods.
	/// </summary>
	public void UpdateMoveSpeed()
	{
		m_cameraHolder.m_moveSpeed = float.Parse(m_moveSpeed.text);
		m_currentSetting.moveSpeed = m_cameraHolder.m_moveSpeed;
	}


	public void UpdateRotationSpeed()
	{
		m_cameraHolder.m_rotationSpeed = float.Parse(m_rotationSpeed.text);
		m_currentSetting.rotationSpeed = m_cameraHolder.m_rotationSpeed;
	}

	public void UpdateZScrollStep()
	{
		m_cameraHolder.m_zScrollStep = float.Parse(m_zScrollStep.text);
		m_currentSetting.zScrollStep = m_cameraHolder.m_zScrollStep;
	}

	public void UpdateZScrollSpeed()
	{
		m_cameraHolder.m_zScrollSpeed = float.Parse(m_zScrollSpeed.text);
		m_currentSetting.zScrollSpeed = m_cameraHolder.m_zScrollSpeed;
	}

	public void UpdateCameraTargetY()
	{
		m_cameraTarget.localPosition = new Vector3(0, float.Parse(m_targetYPosition.text), 0);
		m_currentSetting.targetY = m_cameraTarget.localPosition.y;
	}

	public void LoadSetting(Button button)
	{
		// The previous preset is stored and its button re-enabled before switching, so edits made
		// through the Update methods are kept.
		if(m_currentButton != null)
		{
			
			SaveSettings();
			m_currentButton.interactable = true;
		}

		m_currentButton = button;
		m_currentSetting = m_settings[button];

		m_cameraHolder.m_moveSpeed = m_currentSetting.moveSpeed;
		m_cameraHolder.m_rotationSpeed = m_currentSetting.rotationSpeed;
		m_cameraHolder.m_zScrollStep = m_currentSetting.zScrollStep;
		m_cameraHolder.m_zScrollSpeed = m_currentSetting.zScrollSpeed;
		m_cameraTarget.localPosition = new Vector3(0, m_currentSetting.targetY, 0);

		m_moveSpeed.text = m_cameraHolder.m_moveSpeed.ToString();
		m_rotationSpeed.text = m_cameraHolder.m_rotationSpeed.ToString();
		m_zScrollStep.text = m_cameraHolder.m_zScrollStep.ToString();
		m_zScrollSpeed.text = m_cameraHolder.m_zScrollSpeed.ToString();
		m_targetYPosition.text = m_currentSetting.targetY.ToString();
	}

	public void SaveSettings() => m_settings[m_currentButton] = m_currentSetting;

	public void OnButtonPress(Button button)
	{
		LoadSetting(button);
		// The disabled button marks the active preset, and LoadSetting re-enables it when another
		// preset is chosen.
		button.interactable = false;
	}
}
