/*
 * Notification icon that tracks a list of target objects. It grows from zero scale when it
 * appears. Remove raises onNotificationBeforeDestroy, then shrinks the icon to zero and destroys
 * it. Clicking moves the camera through the targets in turn, and hovering shows a localized info
 * text. A self-destroying notification calls Remove after m_time seconds. canBeRemoved tells the
 * owner when no targets are left.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotificationGUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_count;
    [SerializeField]
    private float m_time = 4f;
    [Space(10f)]
    [SerializeField]
    private bool m_isSelfDestroyed;
    [Space(10f)]
    [SerializeField]
    private string m_textId = "";
    [SerializeField]
    private NotificationType m_type;

    private List<GameObject> m_targets = new List<GameObject>();
    /// <summary>
    /// Length of the scale animation in seconds. Each frame adds deltaTime / 0.05, so growing from
    /// 0 to 1 takes about 0.05 s.
    /// </summary>
    private float m_showTime = 0.05f;
    private bool m_show;
    private bool m_needHide;
    private int m_nextTargetIndex;
    private bool m_isMouseOver;
    /// <summary>
    /// Copy of the inspector time, taken in OnEnable, so that SetTargets can restart the
    /// self-destroy countdown.
    /// </summary>
    private float m_initDestroyTime;

    public delegate void OnNotificationBeforeDestory(NotificationGUI notification);
    public event OnNotificationBeforeDestory onNotificationBeforeDestroy;

    public NotificationType type { get { return m_type; } }
    /// <summary>
    /// Self-destroying notifications never report as removable, so only their own countdown removes
    /// them.
    /// </summary>
    public bool canBeRemoved { get { return m_targets.Count == 0 && !m_isSelfDestroyed; } }

    void OnEnable()
    {
        m_initDestroyTime = m_time;
    }

    void Start()
    {
        gameObject.transform.localScale = Vector3.zero;
    }

    protected virtual void Update()
    {
        if(m_isSelfDestroyed)
        {
            m_time -= Time.deltaTime;
            if (m_time < 0)
                Remove();
        }

        UpdateShow();
        UpdateHide();
    }

    public void SetTargets(List<GameObject> targets)
    {
        if (targets == null)
            return;

        // The caller's list itself is stored, not a copy, so later changes the caller makes to it
        // show up here.
        m_targets = targets;
        UpdateCount();
        // New targets restart the self-destroy countdown.
        m_time = m_initDestroyTime;
    }

    public void AddTargets(List<GameObject> targets)
    {
        if (targets == null)
            return;

        if (m_targets == null)
            m_targets = new List<GameObject>();

        m_targets.AddRange(targets);
        UpdateCount();
    }

    public void RemoveTargets(List<GameObject> targets)
    {
        if (targets == null)
            return;

        foreach(GameObject g in targets)
        {
            // List.Remove drops only the first matching entry and ignores targets that are not in
            // the list.
            m_targets.Remove(g);
        }
        UpdateCount();
    }

    public bool HaveTarget(GameObject target)
    {
        return m_targets.Contains(target);
    }

    public void AddTarget(GameObject target)
    {
        // Duplicates are skipped so that clicking visits each target once per cycle.
        if (!HaveTarget(target))
        {
            m_targets.Add(target);
            UpdateCount();
        }
    }

    public void Remove()
    {
        // The event fires before hiding, so the owner can stop tracking this notification while
        // the shrink animation plays.
        onNotificationBeforeDestroy?.Invoke(this);
        m_needHide = true;
    }

    public void Click()
    {
        if(m_targets.Count > 0)
        {
            // Wraps the index in case the list shrank since the last click. Example: with 3
            // targets and index 2, this click goes to the third target and the index becomes 0.
            if (m_nextTargetIndex >= m_targets.Count)
                m_nextTargetIndex = 0;
            CameraHolder.instance.GoTo(m_targets[m_nextTargetIndex].transform.position, 100f);
            m_nextTargetIndex = (m_nextTargetIndex + 1) % m_targets.Count;
        }
    }

    public void MouseOver()
    {
        RectTransform rt = GetComponent<RectTransform>();

        Vector3 pos = InfoWindow.instance.LocalPosition(rt.position);
        // Moves the point from the rect position by half the rect's size toward the lower left,
        // plus 5 more units down, to anchor the info window.
        pos.x -= rt.rect.width / 2f;
        pos.y -= rt.rect.height / 2f + 5;

        InfoWindow.instance.ShowNotificationInfo(
            pos,
            new Vector2(0, 1),
            Localization.GetText(m_textId, Language.NULL));

        m_isMouseOver = true;
    }

    public void MouseOut()
    {
        // The guard stops OnDestroy from hiding an info window that another element opened.
        if (m_isMouseOver)
        {
            m_isMouseOver = false;
            InfoWindow.instance.HideInfo();
        }
    }

    private void UpdateCount()
    {
    }

    private void UpdateShow()
    {
        if (!m_show)
        {
            // Start sets the scale to zero, and all three axes always change together, so reading
            // x is enough.
            float v = gameObject.transform.localScale.x;
            v += Time.deltaTime * (1 / m_showTime);

            if (v >= 1)
            {
                v = 1;
                m_show = true;
            }

            gameObject.transform.localScale = new Vector3(v, v, v);
        }
    }

    private void UpdateHide()
    {
        if(m_needHide)
        {
            float v = gameObject.transform.localScale.x;
            v -= Time.deltaTime * (1 / m_showTime);

            // Destroy takes effect at the end of the frame, so the scale is still written once
            // more below.
            if(v <= 0)
            {
                Destroy(gameObject);
                m_show = true;
            }

            gameObject.transform.localScale = new Vector3(v, v, v);
        }
    }

    private void OnDestroy()
    {
        // Hides the hover info if the pointer was over the icon when it was destroyed.
        MouseOut();
    }
}
