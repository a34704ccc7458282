/*
 * One row of the workers panel for a single building. Init binds the building and its WorkingPlace
 * and renders the building icon. Each Show call toggles the row and refreshes the worker slots and
 * the localized name. Init must run before Show.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WorkersGUIElement : MonoBehaviour
{
    [SerializeField]
    private Button3D m_buildingIcon;
    [SerializeField]
    private TextMeshProUGUI m_name;

    private BaseBuilding m_building;
    private WorkingPlace m_workingPlace;

    private List<WorkerIconPlaceGUI> m_places = new List<WorkerIconPlaceGUI>();

    void OnEnable()
    {
    }

    public void Init(BaseBuilding building)
    {
        m_building = building;
        m_workingPlace = m_building.GetComponent<WorkingPlace>();
        m_buildingIcon.iconRenderObject = m_building.icon;
        m_buildingIcon.RenderIconNow();
    }

    public void ShowWorkers()
    {
        // The slots are collected again on each call, including inactive ones, so hidden slots are
        // found too.
        m_places = new List<WorkerIconPlaceGUI>(GetComponentsInChildren<WorkerIconPlaceGUI>(true));
        for (int i = 0; i < m_places.Count; i++)
        {
            // Slots past the building's workerPlace count are hidden. With workerPlace 2 and 4
            // slots, slots 0 and 1 show a worker or an empty place, and slots 2 and 3 are hidden.
            if (i >= m_workingPlace.workerPlace)
            {
                m_places[i].Show(val: false, index: i, null, building: m_building);
            }
            else
            {
                WorkerAgent worker = m_workingPlace.GetWorker(i);
                m_places[i].Show(val: true, index: i, worker, building: m_building);
                m_places[i].ShowWorker(m_workingPlace.HaveWorker(i));
            }
        }
    }

    public void Show(bool val)
    {
        if (gameObject != null)
        {
            gameObject.SetActive(val);
            ShowWorkers();
            m_name.text = Localization.GetText(m_building.localizationId.Trim(), Language.NULL);
        }
    }

    public BaseBuilding building { get { return m_building; } }
}
