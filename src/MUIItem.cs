using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One group button in the multiple-units panel. Init shows the unit count, stores the owning panel
/// and the agent type, and picks that type's icon. A click passes the agent type to the panel's
/// SelectGroup.
/// </summary>
public class MUIItem : MonoBehaviour
{
    [System.Serializable]
    public class UnitIconType
    {
        public Sprite sprite;
        public AgentType type = AgentType.ARCHER;
    }

    public Image selection;
    public AgentType agentType;
    public TMPro.TMP_Text text;
    public Image icon;
    /// <summary>
    /// Keep a knight entry in this list, since it is the fallback for any type without its own
    /// entry.
    /// </summary>
    public List<UnitIconType> icons = new List<UnitIconType>();

    private MultiplyUnitsInfoGUI mui;
    public void Init(AgentType _agentType, int count, MultiplyUnitsInfoGUI _mui)
    {
        text.text = count.ToString() ?? "";
        mui = _mui;
        agentType = _agentType;
        SetIcon();
    }

    public void ShowSelection ()
    {
        selection.enabled = true;
    }

    public void HideSelection ()
    {
        selection.enabled = false;
    }

    public void SelectGroup ()
    {
        mui.SelectGroup(agentType);
    }

    private void SetIcon ()
    {
        // The first entry with a matching type wins if a type is listed twice.
        UnitIconType icon = icons.Find(x => x.type == agentType);
        if ( icon == null ) icon = icons.Find(x => x.type == AgentType.KNIGHT);

        this.icon.sprite = icon.sprite;
    }
}
