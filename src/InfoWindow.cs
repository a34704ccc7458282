/*
 * Singleton tooltip host that keeps at most one info window at a time. Each Show method destroys
 * the current window and instantiates the prefab from m_windows whose type matches. It parents the
 * copy here with the given pivot and anchored position, then casts it to its subclass to fill the
 * content, usually ending with UpdateSize. LocalPosition converts world points into this host's
 * local space for callers choosing a position.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoWindow : MonoBehaviour
{
    #region staticMembers
    private static InfoWindow m_instance;
    public static InfoWindow instance
    {
        get { return m_instance; }
    }
    #endregion

    [SerializeField]
    private List<BaseInfoWindow> m_windows = new List<BaseInfoWindow>();

    private BaseInfoWindow m_currentInfo;

    private RectTransform m_rectTransform;

    void Start ()
    {
        // Set in Start, so instance is null before this runs.
        m_instance = this;
        m_rectTransform = GetComponent<RectTransform>();
    }

    public void ShowInfo(Vector2 position, Vector2 pivot, string info)
    {
        // Hiding first keeps the single-window rule; the plain info window keeps its prefab size
        // because no UpdateSize follows.
        HideInfo();
        CreateInfoWindow(InfoWindowType.INFO, position, pivot);
        m_currentInfo.ShowInfo(info);
    }

    public BaseInfoWindow currentInfoWindow
    {
        get { return m_currentInfo; }
    }

    public void ShowMenuButtonInfo(Vector2 position, Vector2 pivot, string info)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.MENU_BUTTON_INFO, position, pivot);
        m_currentInfo.ShowInfo(info);
        // UpdateSize comes after ShowInfo because the height is read from the text just set.
        m_currentInfo.UpdateSize();
    }

    public void ShowMenuButtonInfoPrice(Vector2 position, Vector2 pivot, string info, float gold, float stone, float wood)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.MENU_BUTTON_INFO_PRICE, position, pivot);

        // The cast relies on the prefab registered for this type carrying a GridButtonInfoWindow.
        GridButtonInfoWindow buildInfo = (m_currentInfo as GridButtonInfoWindow);
        buildInfo.ShowInfo(info);
        buildInfo.ShowPrice(gold, stone, wood);
        buildInfo.UpdateSize();
    }

    public void ShowMenuButtonInfoHelp(Vector2 position, Vector2 pivot, string info, ButtonsHelpData keyData)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.MENU_BUTTON_INFO_HELP, position, pivot);

        MenuButtonInfoHelpWindow help = (m_currentInfo as MenuButtonInfoHelpWindow);
        help.ShowInfo(info);
        help.ShowHelp(keyData);
        help.UpdateSize();
    }

    public void ShowBuildingInfo(Vector2 position, Vector2 pivot, string info, PriceData price, string name)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.BUILDING_INFO, position, pivot);

        BuildingInfoWindow buildingInfo = (m_currentInfo as BuildingInfoWindow);
        buildingInfo.ShowInfo(info);
        buildingInfo.ShowPrice(price);
        buildingInfo.ShowName(name);
        buildingInfo.UpdateSize();
    }

    public void ShowUnitInfo(Vector2 position, Vector2 pivot, string info, string name, 
        PriceData price, ButtonsHelpData keyData, StatsInfoData statsData)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.UNIT_INFO, position, pivot);

        UnitInfoWindow unitInfo = (m_currentInfo as UnitInfoWindow);
        unitInfo.ShowInfo(info);
        unitInfo.ShowPrice(price);
        unitInfo.ShowHelp(keyData);
        unitInfo.ShowName(name);
        unitInfo.ShowStats(statsData);
        unitInfo.UpdateSize();

    }

    public void ShowStatInfo(Vector2 position, Vector2 pivot, InfoWindowType statInfoType)
    {
        HideInfo();
        CreateInfoWindow(statInfoType, position, pivot);

        BaseStatDetailsInfoWindow statInfo = (m_currentInfo as BaseStatDetailsInfoWindow);
        if (statInfo == null)
        {
            Debug.LogError(statInfoType.ToString()  + " is not statsDetailsInfo");
        }
        statInfo.Show(); 
        statInfo.UpdateSize();
    }

    public void ShowResirrectionUnitInfo(Vector2 position, Vector2 pivot, BaseAgent agent)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.RESURRECTION_UNIT_INFO, position, pivot);

        (m_currentInfo as ResurrectionUnitInfoWindow).ShowUnit(agent);
    }

    /// <summary>
    /// No UpdateSize here, because NotificationInfoWindow resizes itself inside ShowInfo.
    /// </summary>
    public void ShowNotificationInfo(Vector2 position, Vector2 pivot, string info)
    {
        HideInfo();
        CreateInfoWindow(InfoWindowType.NOTIFICATION_INFO, position, pivot);

        (m_currentInfo as NotificationInfoWindow).ShowInfo(info);
    }

    public void HideInfo()
    {
        if (m_currentInfo != null)
        {
            // Destroy takes effect at the end of the frame, but the reference is cleared now so
            // the following Show starts a fresh window.
            Destroy(m_currentInfo.gameObject);
            m_currentInfo = null;
        }
    }

    public Vector3 LocalPosition(Vector3 globalPos)
    {
        // E.g. a world point at this host's pivot maps to (0, 0).
        return m_rectTransform.InverseTransformPoint(globalPos);
    }

    private void CreateInfoWindow(InfoWindowType type, Vector2 position, Vector2 pivot)
    {
        GameObject infoPref = GetInfoWindow(type);
        // With worldPositionStays false, the prefab's local values are kept under this host
        // instead of being adjusted to preserve its world transform.
        infoPref.transform.SetParent(transform, false);
        infoPref.GetComponent<RectTransform>().pivot = pivot;
        infoPref.GetComponent<RectTransform>().anchoredPosition = position;
        m_currentInfo = infoPref.GetComponent<BaseInfoWindow>();
    }

    private GameObject GetInfoWindow(InfoWindowType type)
    {
        // Only the first registered prefab whose type matches is cloned.
        return Instantiate(m_windows.Find(x => x.type == type).gameObject);
    }
}
