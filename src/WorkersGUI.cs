/*
 * A toggleable panel listing buildings that have workers, one element per building. AddBuilding
 * and RemoveBuilding only queue changes. ShowBuildings applies the queues, creating or destroying
 * elements and resizing the container, then applies the dropdown filter. The queues are applied
 * only while the panel is open, or when ChangeFilter or UpdateInfo is called, so changes made
 * while it is closed wait until it opens. Dropdown option 0 is All, and option i+1 maps to
 * m_filterTypes[i].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorkersGUI : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so instance is null before the first frame.
    /// </summary>
    private static WorkersGUI m_instance;
    [SerializeField]
    private GameObject m_guiElementPref;
    [SerializeField]
    private GameObject m_holder;
    [SerializeField]
    private Transform m_contaner;

    [SerializeField]
    private Dropdown m_filter;

    private List<WorkersGUIElement> m_elements = new List<WorkersGUIElement>();
    private List<BaseBuilding> m_buildingsToAdd = new List<BaseBuilding>();
    private List<WorkersGUIElement> m_elementsToRemove = new List<WorkersGUIElement>();
    private List<BuildingType> m_filterTypes = new List<BuildingType>();

    private bool m_anyChanges = false;

    void Start()
    {
        m_instance = this;
        m_holder.SetActive(false);

        CreateFilter();
    }

    void Update()
    {
       
    }

    public void ChangeVisability()
    {
        m_holder.SetActive(!m_holder.activeSelf);
        if(m_holder.activeSelf)
        {
            ShowBuildings();
            ShowFilter();
        }
    }

    public void ChangeFilter()
    {
       ShowBuildings();
    }

    public void AddBuilding(BaseBuilding building)
    {
        m_buildingsToAdd.Add(building);

        // Applied at once while the panel is visible; otherwise the change waits in the queue.
        if (m_holder.activeSelf)
            ShowBuildings();
    }

    private void AddBuildingNow(BaseBuilding building)
    {
        GameObject clone = Instantiate(m_guiElementPref);
        clone.transform.SetParent(m_contaner.transform);
        clone.transform.localScale = Vector3.one;
        WorkersGUIElement com = clone.GetComponent<WorkersGUIElement>();
        com.Init(building);
        com.Show(true);
        m_elements.Add(com);
    }

    public void RemoveBuilding(BaseBuilding building)
    {
        // Only the first element for the building is queued for removal.
        for (int i = 0; i < m_elements.Count; i++)
        {
            WorkersGUIElement element = m_elements[i];
            if (element.building == building)
            {
                m_elementsToRemove.Add(element);
                break;
            }
        }

        // Removing a building that is still queued for adding cancels the add.
        m_buildingsToAdd.Remove(building);

        if (m_holder.activeSelf)
            ShowBuildings();
    }

    public void UpdateInfo()
    {
        ShowBuildings();
    }

    private void ChangeContanerSize()
    {
        // The height is read from the first element, so all elements are treated as the same
        // height. For example, 3 elements 60 high give 45 + 180 + 10 = 235.
        float height = 45;

        if(m_elements.Count > 0)
        {
            height += m_elements.Count * m_elements[0].GetComponent<RectTransform>().sizeDelta.y + 5 * (m_elements.Count -1);
        }

        // The height goes on the container's parent, not on the container itself.
        Vector2 s = m_contaner.parent.GetComponent<RectTransform>().sizeDelta;
        s.y = height;
       m_contaner.parent.GetComponent<RectTransform>().sizeDelta = s;
    }

    private void CreateFilter()
    {
        m_filter.options.Clear();

        List<BuildingType> buildings = BuildingManager.instance.buildingsWithWorkers;
        // All comes first, so each building type sits one index above its entry in m_filterTypes.
        m_filter.options.Add(new Dropdown.OptionData("All"));

        for (int i = 0; i < buildings.Count; i++)
        {
            BuildingType btype = buildings[i];
            m_filter.options.Add(new Dropdown.OptionData(Localization.GetText(BuildingManager.instance.GetBuildingLocalizationId(btype), Language.NULL)));
            m_filterTypes.Add(btype);
        }

        ShowFilter();

        // A value equal to the current one is ignored, so stepping through 1 and back to 0 makes
        // the dropdown refresh its caption without firing the change event.
        m_filter.SetValueWithoutNotify(1);
        m_filter.SetValueWithoutNotify(0);
    }

    private void ShowFilter()
    {
        for (int i = 0; i < m_filterTypes.Count; i++)
        {
            // Refreshes the option names each time the panel opens; the All entry keeps its text.
            m_filter.options[i + 1].text = Localization.GetText(BuildingManager.instance.GetBuildingLocalizationId(m_filterTypes[i]).Trim(), Language.NULL);
        }
    }

    private void AddAllBuildingsNow()
    {
        foreach(BaseBuilding building in m_buildingsToAdd)
        {
            AddBuildingNow(building);
            m_anyChanges = true;
        }

        m_buildingsToAdd.Clear();
    }

    private void RemoveOldElementsNow()
    {
        foreach (WorkersGUIElement element in m_elementsToRemove)
        {
            m_elements.Remove(element);
            Destroy(element.gameObject);
            m_anyChanges = true;
        }

        m_elementsToRemove.Clear();
    }

    private void ShowBuildings()
    {
        // Reset so the container is resized only when a queue actually changed something.
        m_anyChanges = false;

        AddAllBuildingsNow();
        RemoveOldElementsNow();

        if (m_anyChanges)
            ChangeContanerSize();

        if(m_filter.value == 0)
        {
            m_elements.ForEach(x => x.Show(true));
            return;
        }

        // For example, dropdown value 2 selects m_filterTypes[1].
        BuildingType type = m_filterTypes[m_filter.value - 1];

        foreach (WorkersGUIElement element in m_elements)
        {
            element.Show(element.building.type == type);
        }
    }

    public static WorkersGUI instance
    {
        get { return m_instance; }
    }
}
