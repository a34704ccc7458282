/*
 * A slot in a building's info panel for one siege build place, showing either an empty frame or
 * the siege icon with a vertical progress bar. Show binds the place and sets the icon, the empty
 * state and the bar. Update then grows the bar while building is in progress. Clear, while the
 * right button is held, empties the place, returns its price and redraws the slot. Hover info
 * describes the slot and adds mouse help once the slot holds a siege.
 */
using UnityEngine;

public class SiegePlaceGUI : MonoBehaviour
{
    [SerializeField] private GameObject m_icon, m_empty, m_emptyBorder;
    [SerializeField] private Transform m_progress;

    private SiegeBuildPlace m_place;
    private BuildingInfoGUI m_buildingInfoGUI;

    public void Show(SiegeBuildPlace place)
    {
        m_place = place;

        m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();

        // Exactly one of the empty frame and the icon is active; the frame shows only when nothing
        // is in progress or built.
        m_empty.SetActive(!m_place.inProgress && !m_place.siegeBuilded);
        m_icon.SetActive(m_place.inProgress || m_place.siegeBuilded);

        m_icon.GetComponent<Button3D>().iconRenderObject = m_place.icon;
        m_icon.GetComponent<Button3D>().RenderIconNow();

        // Empty slots get a zero-height bar and built ones a full bar. An in-progress slot keeps
        // its bar for Update to set.
        if (m_empty.activeSelf)
        {
            m_progress.localScale = new Vector3(1f, 0f, 1f);
        }

        if (m_place.siegeBuilded)
        {
            m_progress.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void ShowEmptyBorder()
    {
        m_emptyBorder.SetActive(true);
    }

    public void HideEmptyBorder()
    {
        m_emptyBorder.SetActive(false);
    }

    public void SelectSiege()
    {
        m_place.Select();
    }

    public void DeselectSiege()
    {
        m_place.Deselect();
    }

    public void Clear()
    {
        // Acts only while the right mouse button is held; otherwise the call does nothing.
        if (Input.GetMouseButton(1))
        {
            m_place.Clear();
            ResourceManager.instance.ReturnPrice(m_place.price, 1);
            Show(m_place);
        }
    }

    public void ShowInfo()
    {
        Vector3 pos = m_buildingInfoGUI.GetPosForInfo(this.gameObject);
        // Moves the info anchor down by half the slot's height.
        pos.y -= this.gameObject.GetComponent<RectTransform>().rect.height/2f;

        if (m_place.inProgress || m_place.siegeBuilded)
        {
            ButtonsHelpData buttonsHelpData = new ButtonsHelpData();
            buttonsHelpData.AddKey(KeyCode.Mouse0, Localization.GetText("unit_icon_rmb_help"));

            InfoWindow.instance.ShowMenuButtonInfoHelp(pos, new Vector2(1, 1), Localization.GetText("siege_place"), buttonsHelpData);
        }
        else
        {
            InfoWindow.instance.ShowMenuButtonInfo(pos, new Vector2(1, 1), Localization.GetText("siege_place"));
        }
    }

    public void HideInfo()
    {
        InfoWindow.instance.HideInfo();
    }

    void Update()
    {
        if (m_place.inProgress)
        {
            // progress is used directly as the y scale, so a value of 0.5 fills half the bar.
            m_progress.localScale = new Vector3(1f, m_place.progress, 1f);
        }
    }
}
