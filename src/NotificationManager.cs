/*
 * Drives every configured notification checker by calling its Update once per frame, in list
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    [SerializeField] List<BaseNotificationChecker> m_notifications = new List<BaseNotificationChecker>();

    void Update()
    {
        foreach (var notification in m_notifications)
            notification.Update();
    }
}
