/*
 * Animates a two-leaf stone gate. On each frame of an opening or closing move, the elapsed time is
 * eased and drives m_door and m_secondDoor in mirror-image rotations about their local Y axis,
 * between 0 and -120 or +120 degrees. When the left leaf is within half a degree of its target,
 * both leaves snap to their exact end angles and the base class is told the move is finished.
 */
using UnityEngine;

public class StoneGateDoor : GateDoor
{
    [SerializeField, Space(10)]
    private GameObject m_secondDoor;


    protected override void UpdateOpen()
    {
        if (m_opening)
        {
            m_time += Time.deltaTime;
            var window = Easings.Interpolate(m_time, m_funcIn);

            // The leaves turn in opposite directions: at window 0.5 the left leaf is at -60 and
            // the right at 60.
            float l_value = Mathf.Lerp(0, -120, window);
            float r_value = Mathf.Lerp(0, 120, window);

            // Lerp clamps window to 1, giving exactly -120, so the threshold is crossed by the end
            // of the ease at the latest.
            if (l_value < -119.5f)
            {
                l_value = -120.0f;
                r_value = 120.0f;
                OnOpened();
            }

            // Only the Y component is replaced, which keeps any X and Z rotation already on the
            // leaves.
            var templocalEulerAngles = m_door.transform.localEulerAngles;
            templocalEulerAngles.y = l_value;
            m_door.transform.localEulerAngles = templocalEulerAngles;

            templocalEulerAngles = m_secondDoor.transform.localEulerAngles;
            templocalEulerAngles.y = r_value;
            m_secondDoor.transform.localEulerAngles = templocalEulerAngles;
        }
    }


    protected override void UpdateClose()
    {
        if (m_closing)
        {
            m_time += Time.deltaTime;
            var window = Easings.Interpolate(m_time, m_funcIn);

            float l_value = Mathf.Lerp(-120, 0, window);
            float r_value = Mathf.Lerp(120, 0, window);

            // This mirrors the opening check; with window at 1 the left leaf reaches 0, which
            // passes -0.5.
            if (l_value > -0.5f)
            {
                l_value = 0.0f;
                r_value = 0.0f;
                OnClosed();
            }

            var templocalEulerAngles = m_door.transform.localEulerAngles;
            templocalEulerAngles.y = l_value;
            m_door.transform.localEulerAngles = templocalEulerAngles;

            templocalEulerAngles = m_secondDoor.transform.localEulerAngles;
            templocalEulerAngles.y = r_value;
            m_secondDoor.transform.localEulerAngles = templocalEulerAngles;
        }
    }
}
