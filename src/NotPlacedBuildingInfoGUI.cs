/*
 * Floating label for a building that is not placed. Init shows a localized text, or hides the
 * label when the id is empty. SetPosition moves the label to the screen point at the building's
 * height above its position.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotPlacedBuildingInfoGUI : MonoBehaviour
{
    [SerializeField]
    private Text m_text;
    private bool m_haveText;

    public void Init(string text)
    {
        m_haveText = text != "";
        if(m_haveText)
            m_text.text = Localization.GetText(text, Language.NULL);
        gameObject.SetActive(m_haveText);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetPosition(BaseBuilding building)
    {
        gameObject.transform.position = MyCamera.instance.camera.WorldToScreenPoint(building.position + new Vector3(0, building.height, 0));
    }
}
