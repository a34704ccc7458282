/*
 * Shows a unit count with a leading plus sign, e.g. 5 becomes +5.
 */
using UnityEngine;
using TMPro;

public class AddUnitsGUI : MonoBehaviour
{
    [SerializeField] TMP_Text m_text;

    public void Init(int count)
    {
        m_text.text = "+" + count.ToString();
    }
}
