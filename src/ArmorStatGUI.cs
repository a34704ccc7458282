/*
 * Turns an object's armor type into a TextMeshPro inline sprite tag that names the matching armor
 * icon.
 */
using UnityEngine;
using TMPro;

public class ArmorStatGUI : MonoBehaviour
{
    [SerializeField] TMP_Text m_text;

    string m_armorFortifiedIcon = "armour_siege";
    string m_armorHeavyIcon = "armour_good";
    string m_armorMediumIcon = "armour_low";
    string m_armorLowIcon = "armour_tshirt";

    public void Show(AliveObject aliveObject)
    {
        string icon = "";
        switch (aliveObject.armorType)
        {
            case ArmorType.MEDIUM: icon = m_armorMediumIcon; break;
            case ArmorType.FORTIFIED: icon = m_armorFortifiedIcon; break;
            case ArmorType.HEAVY: icon = m_armorHeavyIcon; break;
            case ArmorType.LIGHT: icon = m_armorLowIcon; break;
        }

        // Armor types outside the four cases leave the text empty rather than writing an empty
        // sprite tag.
        if (icon == "")
        {
            m_text.text = "";
            return;
        }

        // HEAVY, for example, yields a sprite tag whose name is armour_good.
        m_text.text = "<sprite name=\"" + icon + "\">";
    }
}
