/*
 * Runs the day and night cycle. NextPhase flips the phase and queues a 12-hour move, which Update
 * eases forward each frame until the clock lands exactly on dayTime or dayTime + 12. Every change
 * of time goes through SetDayNightTime. It turns the hour into a 0–1 blend, 0 at dayTime and 1
 * twelve hours away, which drives the material colours, the Azure sky timeline and the
 * post-process blend. When a move ends, arriving at day triggers an autosave, and the stats
 * display is refreshed either way.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class SunAndMoon : MonoBehaviour
{
    [SerializeField] public float m_time;
    [SerializeField] private AzureTimeController m_azureTimeController;
    private float m_angle360;
    [SerializeField] private bool m_update = true;
    [SerializeField] public float m_dayTime = 14.0f;
    public float m_speed = 10;
    private bool m_day = true;
    /// <summary>
    /// Hours still to advance in the current move.
    /// </summary>
    public float m_timeLeft;
    public bool m_needMove;
    public static SunAndMoon instance;
    /// <summary>
    /// Smallest number of hours advanced in a frame while moving, so the eased motion ends in
    /// finite time.
    /// </summary>
    public float minStep = 0.3f;

    [Space(10)]
    [SerializeField] private Material m_waterMaterial;
    [SerializeField] private Material m_waterFoamMaterial;
    [SerializeField] private Material m_houseMaterial;

    [Space(10)]
    [SerializeField] private Color m_waterColor1_day;
    [SerializeField] private Color m_waterColor2_day;
    [ColorUsage(true, true)] [SerializeField] private Color m_waterBlick_day;
    [SerializeField] private Color m_waterBlick2_day;
    [SerializeField] private Color m_waterFoamColor_day;
    [SerializeField] private Color m_fogColor_day;
    [ColorUsage(true, true)]
    [SerializeField] private Color m_houseEmmisionDay;

    [Space(10)]
    [SerializeField] private Color m_waterColor1_night;
    [SerializeField] private Color m_waterColor2_night;
    [ColorUsage(true, true)] [SerializeField] private Color m_waterBlick_night;
    [SerializeField] private Color m_waterBlick2_night;
    [SerializeField] private Color m_waterFoamColor_night;
    [SerializeField] private Color m_fogColor_night;
    [ColorUsage(true, true)]
    [SerializeField] private Color m_houseEmmisionNight;



    /// <summary>
    /// Day/night blend: 0 is full day and 1 is full night.
    /// </summary>
    private float m_lerp = 1;
    public float lerp => m_lerp;

    Color m_water1Color;
    Color m_water2Color;
    Color m_waterBlickColor;
    Color m_waterBlick2Color;
    Color m_waterFoamColor;

    [Space(10)]
    [SerializeField] private Material m_cellAreaMaterial;
    [SerializeField] private Color m_cellAreaColor_day;
    [SerializeField] private Color m_cellAreaColor_night;

    private void Start()
    {
        instance = this;
        m_time = m_dayTime;
        m_day = true;
        m_time = dayTime;
        SetDayNightTime(m_time);
    }

    public bool update { get => m_update; set => m_update = value; }

    private void Update()
    {
        if (!m_update) return;

        if (m_needMove)
        {
            // Frames longer than about 1/45 s are counted as 1/60 s, so a hitch cannot cause one
            // large jump.
            float d = (Time.deltaTime < 0.0222222228348255f ? Time.deltaTime : 0.0166f);
            if (Time.deltaTime == 0) d = 0;
            // The step is proportional to the time left, so the clock starts fast and slows near
            // the end. With 12 hours left, speed 10 and d 0.0166, the step is about 1.99 hours.
            float step = d * m_timeLeft * m_speed;

            // The d > 0 check keeps a paused game (deltaTime 0) from being pushed forward by the
            // minimum step.
            if (step < minStep && d > 0) step = minStep;

            // The clamp lets m_timeLeft reach exactly 0, which the equality check below relies on.
            // For example, with 0.1 hours left a 0.3 step is cut to 0.1.
            if (step > m_timeLeft) step = m_timeLeft;
            m_timeLeft -= step;
            m_time += step;

            if (m_timeLeft == 0)
            {
                m_needMove = false;
                // Snaps the clock to the exact phase hour. For night this is dayTime + 12 (26 with
                // the default 14), which SetDayNightTime wraps with % 24.
                m_time = m_day ? dayTime :  dayTime + 12f;
                OnMoveComplete();
            }

            SetDayNightTime(m_time);
        }
    }

    private void OnMoveComplete()
    {
        if (isDay)
        {
            Map.instance.AutoSave();
        }

        StatsGUI.instance.UpdateStats(false);
    }

    public float nightTime => (dayTime + 12f) % 24f;
    public float dayTime => m_dayTime;

    bool m_lightSwiched = false;

    /// <summary>
    /// The blend is the hour's distance from dayTime over 12. With dayTime 14: hour 20 gives 6/12 =
    /// 0.5, hour 4 gives 10/12, and hour 1 gives (12 − 1)/12.
    /// </summary>
    public void SetDayNightTime(float time)
    {
        time = time % 24f;

        float deltaTime = Mathf.Abs(time - dayTime);
        // A raw difference over 12 means the hour lies across midnight. The distance is then taken
        // as 12 minus the distance from nightTime.
        if (deltaTime > 12) deltaTime = 12 - Mathf.Abs(time - nightTime);
        m_lerp = deltaTime / 12;

        LerpMaterialsColor(m_lerp);

        m_azureTimeController.SetTimeline(time);
        DayNightPostProcessBlender.instance.SetBlend(m_lerp);

    }

    private void LerpMaterialsColor(float l)
    {
        m_water1Color = Color.Lerp(m_waterColor1_day, m_waterColor1_night, l);
        m_water2Color = Color.Lerp(m_waterColor2_day, m_waterColor2_night, l);
        m_waterFoamColor = Color.Lerp(m_waterFoamColor_day, m_waterFoamColor_night, l);

        m_waterMaterial.SetColor("_ColorTop", m_water1Color);
        m_waterMaterial.SetColor("_ColorBot", m_water2Color);
        // The glint value scales with the blend, from 0 at full day to 3 at full night.
        m_waterMaterial.SetFloat("_BlickDec", l * 3);

        m_waterFoamMaterial.SetColor("_FoamColor", m_waterFoamColor);

        m_cellAreaMaterial.SetColor("_Color", Color.Lerp(m_cellAreaColor_day, m_cellAreaColor_night, l));

        m_houseMaterial.SetColor("_EmmisionColor", Color.Lerp(m_houseEmmisionDay, m_houseEmmisionNight, l));
    }

    public void NextPhase()
    {
        // m_day now names the phase being moved into; Update uses it when the move ends to pick
        // the final hour.
        m_day = !m_day;
        m_timeLeft = 12f;
        m_needMove = true;
        m_lightSwiched = false;
    }

    public bool isDay => m_day;
    public bool needMove => m_needMove;
}
