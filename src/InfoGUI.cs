/*
 * Base info panel: it deactivates itself at Start unless m_isShown is already set, and
 * GetPosForInfo places a tooltip just left of the panel, level with a given element.
 */
using UnityEngine;

public class InfoGUI : MonoBehaviour
{
    protected bool m_isShown = false;
    private void Start()
    {
        if (!m_isShown)
        {
            Hide();
        }
    }

    public virtual void UpdateInfo()
    {

    }

    protected virtual void Update()
    {

    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public Vector3 GetPosForInfo(GameObject element)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector3 pos = rectTransform.localPosition;
        // E.g. local x 300 and width 200 give 300 - 205 = 95.
        pos.x -= rectTransform.sizeDelta.x + 5;

        RectTransform elementRectTransform = element.GetComponent<RectTransform>();
        pos.y = InfoWindow.instance.LocalPosition(elementRectTransform.position).y + elementRectTransform.rect.height/2;

        return pos;
    }
}
