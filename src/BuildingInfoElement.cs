/*
 * Base for building info panel elements. Init binds a building and checks visibility, and each
 * localization of the text reruns UpdateInfo, which subclasses extend.
 */
using UnityEngine;
using TMPro;

public class BuildingInfoElement : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI m_text;
    [SerializeField] protected SimpleProgressBar m_bar;

    protected LocalizedText m_localizedText;
    protected BaseBuilding m_currentBuilding;

    public virtual void Init(BaseBuilding building)
    {
        // Subscribes only on the first Init, so reusing the element for another building adds no
        // duplicate handler.
        if (m_localizedText == null)
        {
            m_localizedText = m_text.GetComponent<LocalizedText>();
            m_localizedText.onTextLocalized += OnTextLocalized;
        }
        
        m_currentBuilding = building;
        CheckVisability();
    }

    void OnTextLocalized()
    {
        UpdateInfo();
    }

    public virtual void UpdateInfo()
    {
        CheckVisability();
    }

    protected virtual void CheckVisability()
    {

    }
}
