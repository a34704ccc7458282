/*
 * Writes a fixed version label into its text component once, when the object starts.
 */
using UnityEngine;
using TMPro;

public class GameVersionGUI : MonoBehaviour
{
    [SerializeField]
    TMP_Text m_text;
	void Start ()
    {
        m_text.text = "0.1.28";
    }
	
	void Update ()
    {
		
	}
}
