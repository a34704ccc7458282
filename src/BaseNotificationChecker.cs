/*
 * Polls the subclass's Check every m_updateTime seconds once the castle is built. It then creates,
 * or removes, the notification of m_type in NotificationsGUI. Subclasses add targets to
 * m_notificationTargets inside Check. The list is cleared just before each call, so the targets
 * reflect only the latest poll.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseNotificationChecker : MonoBehaviour
{
    [SerializeField]
    private NotificationType m_type;
    [SerializeField]
    private float m_updateTime = 0.5f;
    private float m_currentTime = 0;
    protected List<GameObject> m_notificationTargets = new List<GameObject>();

    public void Update()
    {
        if(Castle.instance == null || !Castle.instance.builded)
        {
            return;
        }
        m_currentTime += Time.deltaTime;
        if (m_currentTime >= m_updateTime)
        {
            // Resetting to zero rather than subtracting drops any overshoot: with a 0.5 s interval
            // and 0.6 s elapsed, the next poll still waits a full 0.5 s.
            m_currentTime = 0;
            m_notificationTargets.Clear();
            if (Check())
            {
                NotificationsGUI.instance.CreateNotification(m_type, m_notificationTargets);
            }
            else
            {
                if (NotificationsGUI.instance.HaveNotification(m_type))
                {
                    NotificationsGUI.instance.RemoveNotification(m_type, m_notificationTargets);
                }
            }
        }
    }
    virtual protected bool Check()
    {
        return false;
    }
}
