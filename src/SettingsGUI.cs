/*
 * Drives the in-game settings panel. OnEnable copies the current language, quality, grass quality,
 * damaged-HP and dev-feature state into the widgets, builds a resolution list once, and shows the
 * GENERAL page. The public handlers are wired as UI callbacks and push each change to the audio
 * mixer, PlayerPrefs, Localization, Game, GrassSpawner or Screen. Setting widget values in
 * OnEnable can fire those same callbacks, so IN_ON_ENABLE and m_skipResSet suppress the side
 * effects of that sync. Pages are switched by activating only the SettingsGUIElement children
 * whose type matches.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Width and height pair used to drop Screen.resolutions entries that repeat the same size,
/// whatever their other fields.
/// </summary>
public struct ScreenRes
{
	public int width;
	public int height;

	public bool SameAs(ScreenRes res)
	{
		return width == res.width && height == res.height;
	}
}

public class SettingsGUI : IngameMenuGUI
{
	[SerializeField]
	UnityEngine.Audio.AudioMixer m_masterMixer;

	[SerializeField]
	UnityEngine.UI.Slider m_musicSlider;
	[SerializeField]
	UnityEngine.UI.Slider m_sfxSlider;
	[SerializeField]
	TMP_Dropdown m_resolutions;

	[SerializeField]
	TMP_Dropdown m_selectLanguage;

	[SerializeField]
	UnityEngine.UI.Toggle m_showDamagedHP;

	[SerializeField]
	UnityEngine.UI.Toggle m_devCheats;

	[SerializeField]
	TMP_Dropdown m_graphicsQuality;

	[SerializeField]
	TMP_Dropdown m_grassQuality;

	int m_enableDevModeCounter;

	bool m_fullscreen = true;

	/// <summary>
	/// Unique resolutions in dropdown order: entry i here is option i of m_resolutions, which
	/// SetResolution relies on.
	/// </summary>
	List<ScreenRes> m_uniqRezs = new List<ScreenRes>();

	Resolution[] resolutions;
	bool m_resulutionsInited = false;
	bool m_skipResSet = false;

	SettingsGUIElement[] m_settings;

	/// <summary>
	/// True only while OnEnable writes widget values, so callbacks such as SetGrassSetting can
	/// ignore that sync.
	/// </summary>
	bool IN_ON_ENABLE = false;

	private void OnEnable()
	{
		IN_ON_ENABLE = true;
		m_selectLanguage.value = (int)Localization.currentLanguage;
		m_graphicsQuality.value = QualitySettings.GetQualityLevel();

		if(GrassSpawner.instance)
		{
			m_grassQuality.value = (int)GrassSpawner.instance.grassQuality;
		}

		m_showDamagedHP.isOn = GameSettings.SHOW_DAMAGED_UNITS_HEALTH;

		m_devCheats.isOn = Game.instance.devFeatures;
		
		// Resolution options are built only on the first enable; later enables keep the list and
		// the user's selection.
		if(!m_resulutionsInited)
		{
			m_resulutionsInited = true;
			resolutions = Screen.resolutions;

			List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
			int realIndex = 0;
			int counter   = 0;
			bool findRez  = false;
			// Walks Screen.resolutions backwards, so the options appear in reverse of that array's
			// order.
			for (int i = resolutions.Length - 1; i >= 0; --i)
			{
				ScreenRes res = new ScreenRes(){width = resolutions[i].width, height = resolutions[i].height};
				
				findRez = false;

				// Linear scan by size only; two modes of 1920 by 1080 that differ in any other
				// field yield one option, the first one met.
				foreach(ScreenRes r in m_uniqRezs)
				{
					if(r.SameAs(res))
					{
						findRez = true;
						break;
					}
				}

				if(!findRez)
				{
					m_uniqRezs.Add(res);
					options.Add(new TMP_Dropdown.OptionData(res.width.ToString() + ":" + res.height.ToString()));

					// realIndex takes the option position (counter), not the array index i,
					// because duplicates are skipped.
					if(Screen.width == res.width && Screen.height == res.height)
					{
						realIndex = counter;
					}

					++counter;
				}
			}

			m_resolutions.options = options;
			// Setting the value below fires SetResolution once if it changes; this flag swallows
			// that call so opening the menu does not reset the screen.
			m_skipResSet = m_resolutions.value != realIndex;
			m_resolutions.value = realIndex;
		}


		// Collected on every enable, inactive pages included, so ShowSettings can turn them back
		// on.
		m_settings = GetComponentsInChildren<SettingsGUIElement>(true);

		ShowSettings(SettingsGUIElementType.GENERAL);

		IN_ON_ENABLE = false;

	}

	public void SetMusicVolume()
	{
		// Converts the slider's linear value to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives
		// -20 dB.
		float volume = Mathf.Log10(m_musicSlider.value) * 20;
		SaveMusicVolume(volume);
	}

	/// <summary>
	/// Applies the decibel value to the mixer's exposed musicVolume parameter and stores the same
	/// value for LoadSettings.
	/// </summary>
	void SaveMusicVolume(float val)
	{
		m_masterMixer.SetFloat("musicVolume", val);
		PlayerPrefs.SetFloat("MUSIC_VOLUME", val);
	}

	public void SetSFXVolume()
	{
		float volume = Mathf.Log10(m_sfxSlider.value) * 20;
		SaveSFXVolume(volume);
	}

	void SaveSFXVolume(float val)
	{
		m_masterMixer.SetFloat("sfxVolume", val);
		PlayerPrefs.SetFloat("SFX_VOLUME", val);
	}

	public void LoadSettings()
	{
		GameSettings.Load();
		// Reapplies the stored decibel values; a key that was never saved reads as 0, which is 0
		// dB.
		SaveMusicVolume(PlayerPrefs.GetFloat("MUSIC_VOLUME"));
		SaveSFXVolume(PlayerPrefs.GetFloat("SFX_VOLUME"));
	}


	public void HideMenu()
	{
		MainGUI.instance.HideIngameMenu(this);
	}
		
	public void SetLanguage(TMP_Dropdown _dropDown)
	{
		// Dropdown option order must match the Language enum order; OnEnable casts the other way.
		Localization.currentLanguage = (Language)_dropDown.value;
	}

	public void SetGraphicsSetting(TMP_Dropdown _dropDown)
	{
		Game.SetQuality(_dropDown.value);
	}

	public void SetResolution(TMP_Dropdown _dropDown)
	{
		if(m_resolutions == null)
		{
			return;	
		}

		// Consumes the single callback triggered by OnEnable's value change, then clears itself.
		if(m_skipResSet)
		{
			m_skipResSet = false;
			return;
		}

		int index = _dropDown.value;

		// The dropdown index maps straight into m_uniqRezs.
		ScreenRes res = m_uniqRezs[index];

		Screen.SetResolution(res.width, res.height, m_fullscreen);	
	}

	public void ToggleFullscreen(bool val)
	{
		m_fullscreen = val;
		// Reapplies the selected resolution so the new fullscreen flag takes effect.
		SetResolution(m_resolutions);
	}

	public void ToggleDevFeatures(bool val)
	{
		Game.instance.devFeatures = val;
	}

	public void ToggleDamagedHP(bool val)
	{
		GameSettings.showDamagetUnitsHealth = val;
	}

	public void LocateSaveFolder()
	{
		string str = Application.persistentDataPath;

		// Converts to backslashes for the explorer.exe argument.
		str = str.Replace("/", "\\");

		System.Diagnostics.Process.Start("explorer.exe", str);

	}

	public void SetGrassSetting(TMP_Dropdown _dropDown)
	{
		// Ignores the callback fired when OnEnable syncs m_grassQuality.
		if(IN_ON_ENABLE)
		{
			return;
		}

		// Dropdown option order must match the GrassSettings enum order.
		GrassSettings grassSetting = (GrassSettings)_dropDown.value;

		GrassSpawner.instance.SetGrassQuality(grassSetting);
		GrassSpawner.instance.ApplyGrassQuality();

	}

	public void ShowGeneralSettings()
	{
		ShowSettings(SettingsGUIElementType.GENERAL);
	}

	public void ShowGraphicsSettings()
	{
		ShowSettings(SettingsGUIElementType.GRAPHICS);
	}

	public void ShowKeyBindingsSettings()
	{
		ShowSettings(SettingsGUIElementType.KEY_BINDINGS);
	}

	public void ShowSoundSettings()
	{
		ShowSettings(SettingsGUIElementType.SOUND);
	}

	public void ShowSettings(SettingsGUIElementType type)
	{
		// Only elements of the requested type stay active; every other page is hidden.
		foreach(SettingsGUIElement elem in m_settings)
		{
			elem.gameObject.SetActive(elem.type == type);
		}
	}
}
