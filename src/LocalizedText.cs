/*
 * Localizes a UGUI Text or TextMeshPro label on the same GameObject. On enable it subscribes to
 * language changes and writes the prefix followed by the looked-up text into whichever of the two
 * components exist, then raises onTextLocalized. SetId swaps the text id and refreshes at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizedText : MonoBehaviour
{
    public delegate void OnTextLocalized();
    public event OnTextLocalized onTextLocalized;
    [SerializeField]
    private string m_prefix = "";
    [SerializeField]
    private string m_id = "";
    [SerializeField]
    private BuildType m_buildType;
    private string m_text = "";

    public string text { get { return m_text; } }

    private TMP_Text m_tmpText;
    private Text m_uiText;

    void OnEnable()
    {
        Localization.instance.OnChangeLang += OnChangeLang;
        m_tmpText = GetComponent<TMP_Text>();   
        m_uiText = GetComponent<Text>();
        UpdateText();
    }

    void OnDisable()
    {
        Localization.instance.OnChangeLang -= OnChangeLang;
    }

    private void OnChangeLang()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        // Only the two listed build types get text; for any other type the label keeps its
        // authored text and the event does not fire.
        if(m_buildType == BuildType.STEAM || m_buildType == BuildType.GOG)
        {
            // Whitespace around the id is trimmed before the lookup.
            m_text = Localization.GetText(m_id.Trim(), Language.NULL);
            if(m_tmpText)
            {
                m_tmpText.text = m_prefix + m_text;
            }
            if(m_uiText)
            {
                m_uiText.text = m_prefix + m_text;
            }
            onTextLocalized?.Invoke();
        }
    }

    public void SetId(string id)
    {
        m_id = id;
        UpdateText();
    }
}
