/*
 * Base tooltip window: holds its type tag and main text, and UpdateSize resizes the RectTransform
 * to fit, keeping the width and taking the height from the text plus 10, with subclasses adding
 * their own sections.
 */
using UnityEngine;

public class BaseInfoWindow : MonoBehaviour
{
    [SerializeField]
    private InfoWindowType m_type;

    [SerializeField]
    protected TMPro.TextMeshProUGUI m_info;

    public virtual void ShowInfo(string info)
    {
        m_info.text = info;
    }

    public virtual void UpdateSize()
    {
        GetComponent<RectTransform>().sizeDelta = GetSize();
    }

    protected virtual Vector2 GetSize()
    {
        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        size.y = m_info.preferredHeight + 10;
        return size;
    }

    public InfoWindowType type
    {
        get { return m_type; }
    }
}
