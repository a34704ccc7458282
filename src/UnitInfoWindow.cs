/*
 * A unit info popup and its helpers. UnitInfoWindow sets a name, a price, a row of mouse-button
 * hints and the damage, armor and health stats, each through its own child component. Its size
 * grows by the price, help and name heights plus 15 units. ButtonsHelpData collects key-to-text
 * hints, InfoWindowHelpComponent turns them into sprite tags, InfoWindowStatsComponent maps damage
 * and armor types to sprite names, and StatsInfoData carries the stat values.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UnitInfoWindow : BaseInfoWindow {
    [SerializeField]
    private TextMeshProUGUI m_name;

    [SerializeField]
    private InfoWindowHelpComponent m_help;

    [SerializeField]
    private BuildingPriceGUI m_priceGUI;

    [SerializeField]
    private InfoWindowStatsComponent m_stats;
    
    /// <summary>
    /// Only gold, stone and wood from the price are passed on.
    /// </summary>
    public void ShowPrice(PriceData price) {
        m_priceGUI.SetPrice(price.gold, price.stone, price.wood, false);
        m_priceGUI.Show(Vector3.zero, 0, false);
    }

    public void ShowHelp(ButtonsHelpData keyData) {
        m_help.Show(keyData);
    }

    public void ShowName(string name) {
        m_name.text = name;
    }

    public void ShowStats(StatsInfoData statsData) {
        m_stats.Show(statsData);
    }

    protected override Vector2 GetSize() {
        Vector2 size = base.GetSize();
        // These heights come from sizeDelta, which equals the rect height only for components
        // whose anchors do not stretch vertically.
        size.y += m_priceGUI.GetComponent<RectTransform>().sizeDelta.y;
        size.y += m_help.GetComponent<RectTransform>().sizeDelta.y;
        size.y += m_name.GetComponent<RectTransform>().sizeDelta.y;
        size.y += 15;

        return size;
    }
}

/// <summary>
/// Ordered key hints for InfoWindowHelpComponent, one text per key.
/// </summary>
public class ButtonsHelpData {
    public void AddKey(KeyCode key, string text) {
        // A repeated key keeps its first text; later adds of the same key are ignored.
        if(!m_keys.ContainsKey(key)) {
            m_keys.Add(key, text);
        }
    }

    public Dictionary<KeyCode, string> keys { get { return m_keys; } }

    private Dictionary<KeyCode, string> m_keys = new Dictionary<KeyCode, string>();
}

public class InfoWindowHelpComponent : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI m_text;

    public void Show(ButtonsHelpData keyData) {
        string text = "";
        // Each entry becomes a sprite tag, its text and a trailing space, e.g. Mouse0 with
        // "Select" gives "<sprite name=ic_lmb> Select ".
        foreach(var key in keyData.keys) {
            text += "<sprite name=" + GetKeyIcon(key.Key) + "> " + key.Value + " ";
        }

        m_text.text = text;
    }

    private string GetKeyIcon(KeyCode code) {
        switch(code) {
            case KeyCode.Mouse0:
                return "ic_lmb";
            case KeyCode.Mouse1:
                return "ic_rmb";
            // Keys other than the two mouse buttons get an empty sprite name.
            default:
                return "";
        }
    }
}

public class InfoWindowStatsComponent : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI m_damage;

    [SerializeField]
    private TextMeshProUGUI m_armor;

    [SerializeField]
    private TextMeshProUGUI m_health;

    public void Show(StatsInfoData data) {
        // Each label is the sprite for its type followed by the value; armor shows only its icon.
        m_damage.text = "<sprite name=" + GetDamageIcon(data.damageType) + "> " + data.damage.ToString();
        m_armor.text = "<sprite name=" + GetArmorIcon(data.armorType) + ">";
        m_health.text = "<sprite name=ui_icon_heart> " + data.health.ToString();
    }

    private string GetArmorIcon(ArmorType type) {
        switch(type) {

            // Unarmored and light share the low icon, which is also the fallback for unlisted
            // types.
            case ArmorType.FORTIFIED:
                return "armour_siege";
            case ArmorType.UNARMORED:
                return "armour_low";
            case ArmorType.LIGHT:
                return "armour_low";
            case ArmorType.MEDIUM:
                return "armour_med";
            case ArmorType.HEAVY:
                return "armour_good";

            default:
                return "armour_low";
        }
    }

    private string GetDamageIcon(DamageType type) {
        switch(type) {
            case DamageType.ARROW:
                return "damage_arrow";
            case DamageType.NORMAL:
                return "damage_normal";
            case DamageType.PIERCING:
                return "damage_piercing";
            case DamageType.SIEGE:
                return "damage_siege";
            case DamageType.MAGIC:
                return "ic_damage_magic";
            case DamageType.PURE:
                return "ic_damage_pure";

            // Unlisted damage types fall back to the normal damage icon.
            default:
                return "damage_normal";
        }
    }
}

public class StatsInfoData {
    public float health;
    public float damage;
    public DamageType damageType;
    /// <summary>
    /// Armor stays light unless the caller sets it.
    /// </summary>
    public ArmorType armorType = ArmorType.LIGHT;
}
