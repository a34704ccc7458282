/*
 * Manages screen-space health bars, one per living object, created by AddBar and kept in m_bars.
 * Bars appear either all at once while Left Shift is held or individually through ShowSingleBar.
 * m_showingHpBars tracks the individually shown ones so the Shift view leaves them alone. A bar
 * listens to its object's health events only while visible, and visible bars move each frame to
 * the projected screen point above their object.
 */
using UnityEngine;
using System.Collections.Generic;

public class HpBarsGUI : MonoBehaviour
{
    #region staticMemberss
    private static HpBarsGUI m_instance;
    public static HpBarsGUI instance
    {
        get { return m_instance; }
    }
    #endregion

    [SerializeField]
    private GameObject m_barPref;

    private Camera m_camera;
    private List<AliveObject> m_showingHpBars = new List<AliveObject>();
    private Dictionary<AliveObject, SingleHpBarGUI> m_bars = new Dictionary<AliveObject, SingleHpBarGUI>();
    private bool m_allShowing = false;

    void Start ()
    {
        // The instance is set here, so it is null until this Start has run.
        m_instance = this;
        m_camera = MyCamera.instance.camera;
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            // Losing focus ends the Shift view, hiding every bar that was not shown individually.
            ShowAllBars(false);
        }
    }

    void Update()
    {
        if (Game.IN_MAIN_MENU)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            ShowAllBars(true);
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            ShowAllBars(false);
        }

        // While Shift is held, every bar is repositioned each frame, which also covers the
        // individually shown ones.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            foreach (KeyValuePair<AliveObject, SingleHpBarGUI> kvp in m_bars)
            {
                SetBarPosition(kvp.Key, kvp.Value);
            }
           
        }

        // Outside the Shift view, only individually shown bars follow their objects.
        if (!m_allShowing && m_showingHpBars.Count > 0)
        {
            m_showingHpBars.ForEach(x =>
            {
                SetBarPosition(x, m_bars[x]);
            });
        }
    }

    private void ShowAllBars(bool val)
    {
        m_allShowing = val;

        foreach (KeyValuePair<AliveObject, SingleHpBarGUI> kvp in m_bars)
        {
            // Individually shown bars are skipped, so releasing Shift does not hide them.
            if (!m_showingHpBars.Contains(kvp.Key))
            {
                ShowBar(kvp.Key, kvp.Value, val);
            }
        }
    }

    public void AddBar(AliveObject aliveObject, Color color)
    {
        // A second call for the same object is ignored, keeping one bar per object.
        if (!m_bars.ContainsKey(aliveObject))
        {
            GameObject newBar = Instantiate(m_barPref);
            newBar.transform.SetParent(transform);
            Vector2 sizeDelta = newBar.GetComponent<RectTransform>().sizeDelta;
            sizeDelta.x = aliveObject.hpBarWidth;
            newBar.GetComponent<RectTransform>().sizeDelta = sizeDelta;


            SetBarPosition(aliveObject, newBar.GetComponent<SingleHpBarGUI>());
            m_bars.Add(aliveObject, newBar.GetComponent<SingleHpBarGUI>());

            // The bar starts hidden, with its width taken from the object and the given color.
            ShowBar(aliveObject, m_bars[aliveObject], false);
            m_bars[aliveObject].SetColor(color);
        }
    }

    public void RemoveBar(AliveObject aliveObject)
    {
        if (m_bars.ContainsKey(aliveObject))
        {
            if (m_showingHpBars.Contains(aliveObject))
            {
                m_showingHpBars.Remove(aliveObject);
            }

            // Unsubscribing before removal means a later health change no longer looks up a key
            // that has left m_bars.
            aliveObject.onHealthChanged -= new AliveObject.HealthChangedHandler(OnHealthChanged);

            if (m_bars[aliveObject] != null)
            {
                Destroy(m_bars[aliveObject].gameObject);
            }
            m_bars.Remove(aliveObject);
        }
    }

    public void ShowSingleBar(AliveObject aliveObject, bool val)
    {
        // Ignored during the Shift view, since ShowAllBars handles every bar then.
        if (m_allShowing)
        {
            return;
        }

        if (m_bars.ContainsKey(aliveObject))
        {
           
            if (val)
            {
                if (!m_showingHpBars.Contains(aliveObject))
                {
                    m_showingHpBars.Add(aliveObject);
                    ShowBar(aliveObject, m_bars[aliveObject], true);
                    SetBarPosition(aliveObject, m_bars[aliveObject]);
                }
            }
            else
            {
                if (m_showingHpBars.Contains(aliveObject))
                {
                    // With SHOW_DAMAGED_UNITS_HEALTH on, a damaged object keeps its bar, which
                    // hides only at full health.
                    if (!GameSettings.SHOW_DAMAGED_UNITS_HEALTH || aliveObject.fullHealth)
                    {
                        ShowBar(aliveObject, m_bars[aliveObject], false);
                        m_showingHpBars.Remove(aliveObject);
                    }
                }
            }
        }
    }

    public bool IsBarShowing(AliveObject aliveObject)
    {
        if (!m_bars.ContainsKey(aliveObject))
        {
            return false;
        }
        return m_bars[aliveObject].isShowing;
    }

    private void ShowBar(AliveObject aliveObject, SingleHpBarGUI bar, bool val)
    {
        if (val)
        {
            // Subscribes only on a hidden-to-shown change, so the handler is never added twice;
            // the immediate call sets the scale before the first health event.
            if (!bar.isShowing)
            {
                bar.Show();
                aliveObject.onHealthChanged += new AliveObject.HealthChangedHandler(OnHealthChanged);
                OnHealthChanged(aliveObject);
            }
        }
        else
        {
            bar.Hide();
            // Hiding always unsubscribes; removing a handler that is not attached leaves the event
            // unchanged.
            aliveObject.onHealthChanged -= new AliveObject.HealthChangedHandler(OnHealthChanged);
        }
    }

    private void OnHealthChanged(AliveObject aliveObject)
    {
        m_bars[aliveObject].SetScale(aliveObject.health / aliveObject.maxHealth);
    }

    private void SetBarPosition(AliveObject aliveObject, SingleHpBarGUI bar)
    {
        Vector3 pos = m_camera.WorldToScreenPoint(aliveObject.transform.position + new Vector3(0, aliveObject.hpBarYOffset, 0));
        // A non-positive depth means the point is behind the camera, so the bar keeps its last
        // position.
        if (pos.z > 0)
        {
            bar.transform.position = pos;
        }
    }
}
