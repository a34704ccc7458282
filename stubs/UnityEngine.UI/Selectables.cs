// Stand-in for UnityEngine.UI (Unity UI): Selectable, ColorBlock, Button, ToggleGroup, Toggle, Slider, Scrollbar, Dropdown,
// InputField. Data components whose events fire when the host clicks or sets them, as the EventSystem does:
// setting value/isOn/text invokes onValueChanged when the value changes. Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_normal;
        [SerializeField] Color m_selected;

        public Color normalColor
        {
            get { return m_normal; }
            set { m_normal = value; }
        }

        public Color selectedColor
        {
            get { return m_selected; }
            set { m_selected = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_interactable = true;
        [SerializeField] ColorBlock m_colors = new ColorBlock { normalColor = Color.white, selectedColor = new Color(0.9f, 0.9f, 0.9f) };

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public ColorBlock colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Selectable makes this object the current selection of
        /// the EventSystem.
        /// </summary>
        public virtual void Select()
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    // Toggles of one group: turning one on turns the others off, and the one that is on can't be turned off.
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_members = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_on;
        ToggleGroup m_group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                m_group?.m_members.Remove(this);
                m_group = value;
                m_group?.m_members.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_on; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        void Set(bool value, bool sendCallback)
        {
            // Here any toggle in a group refuses to go off; Unity's Toggle allows it when the
            // group has allowSwitchOff set, and applies no group rule while the group or toggle is
            // inactive.
            if (m_on == value || !value && m_group != null)
                return;
            m_on = value;
            if (m_group != null)
            {
                foreach (Toggle other in m_group.m_members.ToArray())
                {
                    if (other == this || !other.m_on)
                        continue;
                    other.m_on = false;
                    if (sendCallback)
                        other.onValueChanged.Invoke(false);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(value);
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_min;
        [SerializeField] float m_max = 1f;
        [SerializeField] bool m_whole;
        [SerializeField] float m_value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>
        /// Changing minValue, maxValue or wholeNumbers here leaves value as it is; Unity's Slider
        /// re-clamps value on each such change and fires onValueChanged if it moves.
        /// </summary>
        public float minValue
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public float maxValue
        {
            get { return m_max; }
            set { m_max = value; }
        }

        public bool wholeNumbers
        {
            get { return m_whole; }
            set { m_whole = value; }
        }

        public virtual float value
        {
            get { return m_value; }
            set
            {
                float clamped = Math.Clamp(value, Math.Min(m_min, m_max), Math.Max(m_min, m_max));
                if (m_whole)
                    clamped = (float)Math.Round(clamped);
                if (m_value == clamped)
                    return;
                m_value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_value;

        public float value
        {
            get { return m_value; }
            set { m_value = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Dropdown : Selectable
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

        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        [SerializeField] int m_value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public List<OptionData> options
        {
            get { return m_options; }
            set { m_options = value; }
        }

        public int value
        {
            get { return m_value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        void Set(int value, bool sendCallback)
        {
            if (value == m_value || m_options.Count == 0)
                return;
            m_value = Math.Clamp(value, 0, m_options.Count - 1);
            if (sendCallback)
                onValueChanged.Invoke(m_value);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        /// <summary>
        /// As in the TextMesh Pro stub, nothing here ever invokes onEndEdit; Unity's input field
        /// fires it when editing ends.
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
