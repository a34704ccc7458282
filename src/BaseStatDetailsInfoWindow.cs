/*
 * Sizes stat detail popups as the stacked heights of a header, an element container and a
 * description, plus 20 units of padding, keeping the window's own width. When the element flag is
 * set, UpdateSize first shrinks or grows the element container to fit its active children, and
 * only then calls the base UpdateSize.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BaseStatDetailsInfoWindow : BaseInfoWindow
{
    [Space(20)]
    [SerializeField]
    private RectTransform m_elements;

    [SerializeField]
    protected TextMeshProUGUI m_header;

    [SerializeField]
    protected TextMeshProUGUI m_desc;

    [Space(10)]
    [SerializeField]
    private bool m_updatebleElement;

    /// <summary>
    /// Empty hook that subclasses call first and then fill their own labels.
    /// </summary>
    public virtual void Show()
    {
        
    }

    public override void UpdateSize()
    {
        // The flag is set per window in the inspector; without it the container keeps its authored
        // height.
        if(m_updatebleElement)
        {
            FindElemntsSize();
        }

        base.UpdateSize();
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = new Vector2();
        size.x = GetComponent<RectTransform>().sizeDelta.x;
        size.y = m_header.GetComponent<RectTransform>().rect.height + m_elements.GetComponent<RectTransform>().rect.height + m_desc.GetComponent<RectTransform>().rect.height;
        size.y += 20;

        return size;
    }

    /// <summary>
    /// Sums only children whose own active flag is on, so hidden rows take no space.
    /// </summary>
    private void FindElemntsSize()
    {
        int count = m_elements.childCount;
        float size = 0;
        int activeCount = 0;
        for (int i = 0; i < count; i++)
        {
            if(m_elements.GetChild(i).gameObject.activeSelf)
            {
                size += m_elements.GetChild(i).GetComponent<RectTransform>().rect.height;
                activeCount++;
            }
        }

        m_elements.sizeDelta = new Vector2(m_elements.sizeDelta.x, size);
    }
}
