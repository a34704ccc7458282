/*
 * Resizes a building info panel to fit its description each time that text is localized.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BuildingInfo : MonoBehaviour
{
    [SerializeField] RectTransform m_descriptionRT;
    [SerializeField] RectTransform m_nameRT;
    [SerializeField] RectTransform m_priceRT;

    TextMeshProUGUI m_descriptionText;

    void Awake()
    {
        m_descriptionRT.GetComponent<LocalizedText>().onTextLocalized += OnTextLocalized;
    }

    private void OnTextLocalized()
    {
        ChangeSize();
    }

    void ChangeSize()
    {
        // The text component is fetched on the first resize and reused after that.
        if (m_descriptionText == null)
            m_descriptionText = m_descriptionRT.GetComponent<TextMeshProUGUI>();

        Vector2 desRtSize = m_descriptionRT.sizeDelta;
        desRtSize.y = m_descriptionText.preferredHeight;
        m_descriptionRT.sizeDelta = desRtSize;

        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        // Panel height is the name, price and description heights plus 40, e.g. 30 + 40 + 100
        // gives 210.
        size.y = m_nameRT.sizeDelta.y + m_priceRT.sizeDelta.y + desRtSize.y + 40.0f;
        GetComponent<RectTransform>().sizeDelta = size;
    }
}
