/*
 * Swings the door's z rotation between 0 and 90 degrees, driven by the eased m_time. Reaching the
 * end triggers OnOpened or OnClosed.
 */
using UnityEngine;

public class WoodenGateDoor : GateDoor
{

    private void Start()
    {

    }

    protected override void UpdateOpen()
    {
        if (m_opening)
        {
            m_time += Time.deltaTime;

            float t = Easings.Interpolate(m_time, m_funcIn);

            float angle = Mathf.Lerp(0, 90, t);

            // Snaps at 89.5 so that an easing curve approaching 90 slowly still finishes. Lerp
            // clamps t, so the angle never passes 90.
            if (angle >= 89.5)
            {
                angle = 90;
                OnOpened();
            }
            Vector3 rotate = m_door.transform.eulerAngles;
            rotate.z = angle;
            m_door.transform.eulerAngles = rotate;

        }
    }

    protected override void UpdateClose()
    {
        if (m_closing)
        {
            m_time += Time.deltaTime;
            float t = Easings.Interpolate(m_time, m_funcIn);
            float angle = Mathf.Lerp(90, 0, t);

            if (angle <= 0.5f)
            {
                angle = 0;
                OnClosed();
            }
            
            Vector3 rotate = m_door.transform.eulerAngles;
            rotate.z = angle;
            m_door.transform.eulerAngles = rotate;
        }
    }

}
