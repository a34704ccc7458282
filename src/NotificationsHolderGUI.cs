/*
 * Singleton that instantiates, as its own child, a copy of the first template whose type matches
 * and returns its NotificationGUI. The instance is assigned in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationsHolderGUI : MonoBehaviour
{
    [SerializeField]
    private List<NotificationGUI> m_possibleNotifications;

    private static NotificationsHolderGUI m_instance;
    public static NotificationsHolderGUI instance { get { return m_instance; } }

    void Start()
    {
        m_instance = this;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Instantiates notification(doesn't set position)
    /// </summary>
    public NotificationGUI CreateNotification(NotificationType type)
    {
        GameObject g = Instantiate(m_possibleNotifications.Find(x => x.type == type).gameObject, transform);
        return g.GetComponent<NotificationGUI>();
    }
}
