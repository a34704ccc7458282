/*
 * Build-menu button for one building type. Hovering shows its name, description and price in the
 * info window, and clicking creates the building on the map when it can be bought. Update
 * re-checks affordability every frame to set the Button3D's interactable state.
 */
using UnityEngine;

public class BuildingButtonGUI : MonoBehaviour
{
    [SerializeField] protected BuildingType m_buildingType;
    public BuildingType type { get { return m_buildingType; } }
    
    [SerializeField] string m_nameId = "";
    [SerializeField] string m_descriptionId = "";
    Button3D m_button3D;

    void Start()
    {
        m_button3D = GetComponent<Button3D>();
        // Needs a Button3D on the same object; its hover events drive the info window.
        m_button3D.onMouseOverEvent += MouseOverEvent;
        m_button3D.onMouseOutEvent += MouseOutEvent;
    }

    void MouseOverEvent()
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector3 pos = InfoWindow.instance.LocalPosition(rt.position);
        // Offsets the window by a fifth of the button size, left and up, e.g. a 100 by 50 button
        // shifts 20 left and 10 up.
        pos.x -= rt.sizeDelta.x * 0.4f / 2.0f;
        pos.y += rt.sizeDelta.y * 0.4f / 2.0f;
        InfoWindow.instance.ShowBuildingInfo(pos, new Vector2(0.0f, 0.0f), GetInfoText(), GetPrice(), Localization.GetText(m_nameId.Trim()));
    }

    void MouseOutEvent()
    {
        InfoWindow.instance.HideInfo();
    }

    protected virtual string GetInfoText()
    {
        return Localization.GetText(m_descriptionId.Trim());
    }

    protected virtual PriceData GetPrice()
    {
        return BuildingManager.instance.GetPrice(m_buildingType);
    }

    public void CreateBuilding()
    {
        if (CanBuy())
        {
            Map.instance.CreateBuilding(m_buildingType);
            MainGUI.instance.PlayClickSFX();   
        }
    }

    void Update()
    {
        bool interactable = CanBuy();
        m_button3D.interactable = interactable;
    }

    bool CanBuy()
    {
        // Gate fences skip the resource check and can always be bought.
        if (m_buildingType == BuildingType.GATE_FENCE)
            return true;
        return ResourceManager.instance.CanBuyBuilding(m_buildingType);
    }
}
