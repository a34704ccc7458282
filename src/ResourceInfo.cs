/*
 * Builds label text for a resource. Init picks a localized name by ResourceType and appends a
 * TextMeshPro sprite tag for its category. The six animal and crop types share the food sprite,
 * FOREST and WOOD both show the wood name and sprite, and GOLD uses the sunstone name.
 * NEUTRALS_EASY gets its name with no sprite.
 */
using TMPro;
using UnityEngine;

public class ResourceInfo : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_text;

    public void Init(ResourceType type)
    {
        m_text.text = GetString(type);
    }

    private string GetString(ResourceType type)
    {
        // Stays empty for any type without a case, so Init then clears the label.
        string str = "";
        switch (type)
        {
            case ResourceType.COW:
                // The sprite tag makes TextMeshPro draw the named sprite inline after the name,
                // with a space on each side.
                str = Localization.GetText("cell_info_cow_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.DEER:
                str = Localization.GetText("cell_info_deer_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.FISH:
                str = Localization.GetText("cell_info_fish_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.SHEEP:
                str = Localization.GetText("cell_info_sheep_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.WHEAT:
                str = Localization.GetText("cell_info_wheat_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.BOAR:
                str = Localization.GetText("cell_info_boar_name", Language.NULL) + " <sprite name=\"ic_food\"> ";
                break;
            case ResourceType.FOREST:
                // FOREST shows exactly the same text as WOOD.
                str = Localization.GetText("name_wood", Language.NULL) + " <sprite name=\"ic_wood\"> ";
                break;
            case ResourceType.WOOD:
                str = Localization.GetText("name_wood", Language.NULL) + " <sprite name=\"ic_wood\"> ";
                break;
            case ResourceType.GOLD:
                str = Localization.GetText("name_sunstone", Language.NULL) + " <sprite name=\"ic_gold\"> ";
                break;
            case ResourceType.STONE:
                str = Localization.GetText("name_stone", Language.NULL) + " <sprite name=\"ic_stone\"> ";
                break;
            case ResourceType.NEUTRALS_EASY:
                // This type gets no sprite tag and no padding.
                str = Localization.GetText("wolf_denn", Language.NULL);
                break;
        }
        return str;
    }
}
