/*
 * The worker panel of a building's info view, captioned recruits for military buildings and
 * workers otherwise. Show binds the building and its WorkingPlace. UpdateInfo then re-reads every
 * child WorkerIconPlaceGUI slot: slots past maxWorkers are hidden, and the rest are bound to their
 * worker and shown filled or empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WorkersCountGUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_caption;

    private BaseBuilding m_building;

    private WorkingPlace m_workingPlace;

    private List<WorkerIconPlaceGUI> m_places = new List<WorkerIconPlaceGUI>();

    void OnEnable()
    {
    }

    public void Show(BaseBuilding building)
    {
        m_building = building;
        m_workingPlace = m_building.GetComponent<WorkingPlace>();


        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // Does nothing before the first Show.
        if (m_building == null)
            return;

        if (m_building is MilitaryBuilding)
            m_caption.text = Localization.GetText("recruits");
        else
            m_caption.text = Localization.GetText("workers");

        // The slots must be collected before ShowWorkers reads m_places.
        ShowWorkersPlaces();
        ShowWorkers();
    }

    private void ShowWorkers()
    {
        for(int i = 0; i < m_places.Count; i++)
        {
            // With maxWorkers 2 and four slots, slots 2 and 3 always show empty. Slots 0 and 1
            // show filled only when WorkingPlace has a worker there.
            m_places[i].ShowWorker(i < m_building.maxWorkers && m_workingPlace.HaveWorker(i));
        }
    }

    private void ShowWorkersPlaces()
    {
        // Re-collected on every update, including inactive children, so slots hidden earlier are
        // still found.
        m_places = new List<WorkerIconPlaceGUI>(GetComponentsInChildren<WorkerIconPlaceGUI>(true));

        for (int i = 0; i < m_places.Count; i++)
        {
            if (i >= m_building.maxWorkers)
            {
                m_places[i].Show(false, i, null, m_building);
            }
            else
            {
                WorkerAgent worker = m_workingPlace.GetWorker(i);
                m_places[i].Show(i < m_building.maxWorkers, i, worker, m_building);
            }
        }
    }
}
