/*
 * Keeps a TextMeshPro dropdown's caption and option labels translated. On enable it subscribes to
 * language changes and relabels every option from a list of text ids matched to options by index.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LocalizedDropDown : MonoBehaviour
{
    [SerializeField]
    private List<string> m_textIds = new List<string>();

    private TMP_Dropdown m_dropDown;

    void Start()
    {
    }

    void OnEnable()
    {
        Localization.instance.OnChangeLang += OnChangeLang;
        m_dropDown = GetComponent<TMP_Dropdown>();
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
        // The caption shows the selected option and is set on its own; the id list needs an entry
        // at the dropdown's current value.
        m_dropDown.captionText.text = Localization.GetText(m_textIds[m_dropDown.value], Language.NULL);

        for(int i = 0;i < m_textIds.Count;i++)
        {
            // The dropdown must have at least as many options as there are ids, or the index goes
            // out of range.
            m_dropDown.options[i].text = Localization.GetText(m_textIds[i], Language.NULL);
        }
    }

}
