// Stand-in for TMPro (TextMesh Pro): TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_Dropdown, TMP_InputField.
// Data components: text is kept, nothing is laid out or drawn (preferred sizes are 0); dropdown and input field
// fire their events as uGUI does. Not TextMesh Pro's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public virtual float preferredWidth
        {
            get { return 0f; }
        }

        public virtual float preferredHeight
        {
            get { return 0f; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_text = text;
            }

            public string text
            {
                get { return m_text; }
                set { m_text = value; }
            }
        }

        [SerializeField] TMP_Text m_caption;
        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        [SerializeField] int m_value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public TMP_Text captionText
        {
            get { return m_caption; }
            set { m_caption = value; RefreshShownValue(); }
        }

        public List<OptionData> options
        {
            get { return m_options; }
            set { m_options = value; RefreshShownValue(); }
        }

        public int value
        {
            get { return m_value; }
            set
            {
                if (value == m_value || m_options.Count == 0)
                    return;
                m_value = Math.Clamp(value, 0, m_options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_value);
            }
        }

        void RefreshShownValue()
        {
            if (m_caption != null)
                m_caption.text = m_options.Count > 0 ? m_options[Math.Clamp(m_value, 0, m_options.Count - 1)].text ?? "" : "";
        }
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        /// <summary>
        /// Nothing here ever invokes onEndEdit; TextMesh Pro's input field fires it when the user
        /// finishes editing, so its listeners run only if the host invokes it.
        /// </summary>
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get { return m_text; }
            set
            {
                if (m_text == (value ?? ""))
                    return;
                m_text = value ?? "";
                onValueChanged.Invoke(m_text);
            }
        }
    }
}
