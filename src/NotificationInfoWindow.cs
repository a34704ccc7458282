/*
 * Notification tooltip that resizes itself when its text is set, using the base rule of text
 * height plus 10.
 */
using UnityEngine;

public class NotificationInfoWindow : BaseInfoWindow
{
    public override void ShowInfo(string info)
    {
        base.ShowInfo(info);
        Vector2 sizeDelta = GetComponent<RectTransform>().sizeDelta;
        sizeDelta.y = m_info.preferredHeight + 10;
        GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }
}
