/*
 * Keeps at most one live NotificationGUI for each NotificationType under a container.
 * CreateNotification either instantiates the prefab with the matching type or reuses the existing
 * one, then replaces its targets. AddTargetsToNotification merges in targets without duplicates.
 * RemoveNotification drops targets and calls Remove once none are left. The destroy event unhooks
 * the notification and takes it out of the list, so that type can be created again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NotificationsGUI : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_notificationPrefs = new List<GameObject>();
    [SerializeField]
    private Transform m_contaner;

    private List<NotificationGUI> m_createNotifications = new List<NotificationGUI>();

    private static NotificationsGUI m_instance;
    public static NotificationsGUI instance { get { return m_instance; } }

    void Start()
    {
        // The instance is assigned in Start, so it is null until this object's Start has run.
        m_instance = this;
    }

    void Update()
    {
        
    }

    public void CreateNotification(NotificationType type, List<GameObject> targets)
    {
        NotificationGUI notif = null;

        if (!HaveNotification(type))
        {
            // Find returns the first prefab whose NotificationGUI has the wanted type, or null if
            // none matches.
            GameObject g = Instantiate(m_notificationPrefs.Find(x => x.GetComponent<NotificationGUI>().type == type));
            g.transform.SetParent(m_contaner);
            notif = g.GetComponent<NotificationGUI>();
            notif.onNotificationBeforeDestroy += OnNotificationDestroy;
            m_createNotifications.Add(notif);
        }
        else
        {
            notif = GetNotificationGUI(type);
        }

        notif.SetTargets(targets);
    }

    public void AddTargetsToNotification(NotificationType type, List<GameObject> targets)
    {
        if (!HaveNotification(type))
        {
            CreateNotification(type, targets);
        }
        else
        {
            NotificationGUI notifGUI = GetNotificationGUI(type);
            targets.ForEach(x => notifGUI.AddTarget(x));
        }
    }

    public void RemoveNotification(NotificationType type, List<GameObject> targets)
    {
        // This expects a notification of the type to exist, because GetNotificationGUI returns
        // null otherwise.
        NotificationGUI notifGUI = GetNotificationGUI(type);
        notifGUI.RemoveTargets(targets);

        if (notifGUI.canBeRemoved)
            notifGUI.Remove();
    }

    public bool HaveNotification(NotificationType type)
    {
        return GetNotificationGUI(type) != null;
    }

    private void OnNotificationDestroy(NotificationGUI notification)
    {
        // This runs when Remove is called, before the shrink animation. A new notification of the
        // same type can therefore be created while the old one is still shrinking.
        notification.onNotificationBeforeDestroy -= OnNotificationDestroy;
        m_createNotifications.Remove(notification);
    }

    private NotificationGUI GetNotificationGUI(NotificationType type)
    {
        return m_createNotifications.Find(x => x.type == type);
    }
}
