/*
 * Debug panel that mirrors Game flags in toggles and sliders and writes each change straight back
 * to Game. Every time the panel is enabled, the controls are reloaded from Game. The sun/moon
 * controls convert between a 0–1 slider and hours of a 24-hour day.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameDebugSettingsGUI : MonoBehaviour
{
    [SerializeField]
    private Toggle m_freeBuilding;

    [SerializeField]
    private Toggle m_instabuild;

    [SerializeField]
    private Toggle m_enemyControll;

    [SerializeField]
    private Toggle m_autoStartNight;

    [SerializeField]
    private Slider m_phaseTimeSlider;

    [SerializeField]
    private Toggle m_sunMoonToggle;

    [SerializeField]
    private Slider m_sunMoonSlider;

    [SerializeField]
    private Toggle m_showCaptureArea;

    [SerializeField]
    private Toggle m_disableInputAndGUI;

    [Space(10f)]
    [SerializeField]
    private GameObject m_sunMoonSettings = null;

    [SerializeField]
    private TMP_Text m_sunMoonCustonAngleTitleText;

    void OnEnable()
    {
        m_freeBuilding.isOn = Game.instance.freeBuilding;
        m_instabuild.isOn = Game.instance.isInstaBuild;
        m_enemyControll.isOn = Game.instance.controllEnemyUnits;
        m_autoStartNight.isOn = Game.instance.autoChangeDayNight;
        m_sunMoonToggle.isOn = Game.instance.useCustomSunMoonAngle;
        // Called directly so the custom-angle settings group is shown or hidden to match, even
        // when assigning isOn left the value unchanged and raised no change event.
        TogleSunMoonCustomAngle(m_sunMoonToggle.isOn);
        m_disableInputAndGUI.isOn = Game.instance.disableInputAndGUI;
        m_showCaptureArea.isOn = Game.instance.showCaptureArea;
    }

    public void TogleFreeBuilding(bool value)
    {
        Game.instance.freeBuilding = value;
    }

    public void ToggleInstabuild(bool value)
    {
        Game.instance.isInstaBuild = value;
    }

    public void ToggleControllEnemyUnits(bool value)
    {
        Game.instance.controllEnemyUnits = value;
    }

    public void TogleAutoStartNight(bool value)
    {
        Game.instance.autoChangeDayNight = value;
    }

    public void TogleShowCaptureArea(bool value)
    {
        Game.instance.showCaptureArea = value;
    }

    public void TogleDisableInputAndGUI(bool value)
    {
        Game.instance.disableInputAndGUI = value;
    }

    public void OnPhaseSliderValueChanged()
    {
        // Passes the raw slider value unchanged.
        Game.instance.DBGSetPhaseTimePrc(m_phaseTimeSlider.value);
    }

    public void OnSunMoonSliderValueChanged()
    {
        // Maps the 0–1 slider to hours, so 0.5 gives 12.
        Game.instance.customSunMoonAngle = m_sunMoonSlider.value * 24;
        m_sunMoonCustonAngleTitleText.text = "Time (hours): " + Game.instance.customSunMoonAngle.ToString();
    }

    public void TogleSunMoonCustomAngle(bool value)
    {
        Game.instance.useCustomSunMoonAngle = value;
        // The sun/moon detail controls are visible only while the custom angle is in use.
        m_sunMoonSettings.SetActive(value);
    }

    public void SunMoodDayAngle()
    {
        // The slider stores the fraction of 24 hours while Game gets the hours themselves, e.g. a
        // dayTime of 6 sets the slider to 0.25.
        m_sunMoonSlider.value = SunAndMoon.instance.dayTime / 24;
        Game.instance.customSunMoonAngle = SunAndMoon.instance.dayTime;
    }

    public void SunMoodNightAngle()
    {
        // Same conversion as SunMoodDayAngle, using the night time instead.
        m_sunMoonSlider.value = SunAndMoon.instance.nightTime / 24;
        Game.instance.customSunMoonAngle = SunAndMoon.instance.nightTime;
    }

    public void Close()
    {
        // Deactivating the panel means the next activation reruns OnEnable and reloads every
        // control from Game.
        gameObject.SetActive(false);
    }
}
